using ZendaTro;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// Token: 0x0200079F RID: 1951
public class TournamentRewardsCardViewModel : ScrollerItemViewModel<ITournamentRewards>
{
	// Token: 0x06002C02 RID: 11266 RVA: 0x0012A56D File Offset: 0x0012896D
	public override void Setup(ITournamentRewards model)
	{
		// The base Setup is not called, so the inherited Model stays unset; this class reads only
		// _model.
		this._model = model;
		if (this._activeCards == null)
		{
			this._activeCards = new List<CardProxy>();
		}
		if (this._title != null)
		{
			this._title.text = TournamentUtil.GetFormattedRewardTierNumbers(model.RewardTierKey);
		}
	}

	// Token: 0x06002C03 RID: 11267 RVA: 0x0012A59C File Offset: 0x0012899C
	public override void Clear()
	{
		base.Clear();
		// Each docked player card is handed back to its manager so it can be reused; the list is
		// then emptied for the next Setup.
		foreach (CardProxy cardProxy in this._activeCards)
		{
			cardProxy.ReturnDockedCardToManager();
		}
		this._activeCards.Clear();
	}

	// Token: 0x06002C04 RID: 11268 RVA: 0x0012A604 File Offset: 0x00128A04
	public override void OnSceneBecameVisible()
	{
		// Cards should have been returned by Clear before the card is shown again; a non-empty
		// list means cards were not given back.
		Debug.Assert(this._activeCards.Count == 0, "Leaking " + this._activeCards.Count + " Player cards!");
		// Containers are indexed by reward count minus one, e.g. a model of 3 rewards uses
		// container 2, which must hold 3 spots. A count of zero gives -1, so every container is
		// hidden.
		int num = this._model.Count - 1;
		for (int i = 0; i < this._containerSpots.Length; i++)
		{
			if (num == i)
			{
				Debug.Assert(this._model.Count == this._containerSpots[i].spots.Length);
				for (int j = 0; j < this._containerSpots[i].spots.Length; j++)
				{
					bool item;
					// Set reports through item whether the spot holds a card that must later be
					// returned.
					this._containerSpots[i].spots[j].Set(this._model, j, out item);
					if (item)
					{
						this._activeCards.Add(this._containerSpots[i].spots[j].Card);
					}
				}
			}
			else
			{
				foreach (TournamentRewardSpot tournamentRewardSpot in this._containerSpots[i].spots)
				{
					tournamentRewardSpot.gameObject.SetActive(false);
				}
			}
		}
	}

	// Token: 0x04002396 RID: 9110
	[SerializeField]
	private TournamentRewardsCardViewModel.TournamentRewardSpotContainer[] _containerSpots;

	// Token: 0x04002397 RID: 9111
	[SerializeField]
	private TextMeshProUGUI _title;

	// Token: 0x04002398 RID: 9112
	private List<CardProxy> _activeCards;

	// Token: 0x04002399 RID: 9113
	private ITournamentRewards _model;

	// Token: 0x020007A0 RID: 1952
	[Serializable]
	private class TournamentRewardSpotContainer
	{
		// Token: 0x0400239A RID: 9114
		public TournamentRewardSpot[] spots;
	}
}
