/*
 * Catalog card that shows a badge when any card set of any country has a reward card that can be
 * unlocked, and opens the country catalog screen on click.
 */
using ZendaTro;
using System;
using UnityEngine;

public class PlayModeCatalogCard : PlayModeCard
{
	[SerializeField]
	private BadgeIcon UnclaimedRewardBadge;

	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.Catalog;
	}

	protected override void OnSetup()
	{
		this.UnclaimedRewardBadge.Set(PlayModeCatalogCard.GetUnclaimedReward());
	}

	public override void Refresh()
	{
		this.OnSetup();
	}

	public override void OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_Catalog_Countries>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}

	public static bool GetUnclaimedReward()
	{
		// The game state manager must be initialized before this is read, since its tuning data
		// supplies the card sets.
		Debug.Assert(dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Initialized);
		bool result = false;
		Country[] array = (Country[])Enum.GetValues(typeof(Country));
		for (int i = 0; i < array.Length; i++)
		{
			Country country = array[i];
			System.Collections.Generic.IList<int> cardSetsForCountry = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.playerdb.GetCardSetsForCountry(country);
			for (int j = 0; j < cardSetsForCountry.Count; j++)
			{
				int catalogID = cardSetsForCountry[j];
				// Stops at the first unlockable reward, and both breaks leave the inner and outer
				// loops so the result stays true.
				result |= UIScreen_Catalog_Team.GetCanUnlockRewardCard(country, catalogID);
				if (result)
				{
					break;
				}
			}
			if (result)
			{
				break;
			}
		}
		return result;
	}
}
