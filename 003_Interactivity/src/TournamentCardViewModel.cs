using dortelor.tech;
using I2.Loc;
using ZendaTro;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200076D RID: 1901
public class TournamentCardViewModel : ScrollerItemViewModel<ITournament>
{
	// Token: 0x06002B5B RID: 11099 RVA: 0x00127B20 File Offset: 0x00125F20
	public override void Setup(ITournament model)
	{
		// Model is assigned by the base before RefreshState reads it, so this call must stay
		// first.
		base.Setup(model);
		this.RefreshState();
		this.SetText(this.Title, this.Model.Title);
		// These three fields are always hidden here; nothing else in this class turns them back
		// on.
		this.TimeLimit.SetActive(false, false, null, null);
		this.PlaceMatches.SetActive(false, false, null, null);
		this.MatchesLeft.SetActive(false, false, null, null);
		// The mask is told its owner before it is shown, so it can act on behalf of this card.
		this.LoadingMask.SetOwner(this);
		// Only a card for a tournament the user is in waits for the leaderboard; others skip the
		// mask and show the trophy at once.
		this._waitingForLeaderboard = TournamentUtil.GetIsUserInTournament(model);
		if (this._waitingForLeaderboard)
		{
			model.UpdateLeaderboard(new Action(this.OnLeaderboardLoaded), false);
		}
		this.LoadingMask.SetActive(this._waitingForLeaderboard);
		// Polls once a second from now so the countdown text and state labels follow the clock;
		// OnRepeat stops it once the tournament is finished.
		base.InvokeRepeating("OnRepeat", 0f, 1f);
	}

	// Token: 0x06002B5C RID: 11100 RVA: 0x00127AD0 File Offset: 0x00125ED0
	private void OnLeaderboardLoaded()
	{
		// Clearing the wait flag before ShowTrophy matters, since ShowTrophy does nothing while
		// the flag is set.
		this.LoadingMask.SetActive(false);
		this._waitingForLeaderboard = false;
		this.RefreshState();
		this.ShowTrophy(this.Model);
	}

	// Token: 0x06002B5D RID: 11101 RVA: 0x00127B68 File Offset: 0x00125F68
	private bool GetIsModelFinished()
	{
		return this.Model.State == TournamentCompletionState.Finished;
	}

	// Token: 0x06002B5E RID: 11102 RVA: 0x00127B7E File Offset: 0x00125F7E
	private void RefreshState()
	{
		this.Model.Refresh();
		this.SetTournamentState(this.Model);
	}

	// Token: 0x06002B5F RID: 11103 RVA: 0x00127B97 File Offset: 0x00125F97
	private void OnRepeat()
	{
		this.RefreshState();
		if (this.GetIsModelFinished())
		{
			// A finished tournament no longer changes, so polling ends here; Clear only cancels
			// when the model is not finished for the same reason.
			base.CancelInvoke("OnRepeat");
		}
	}

	// Token: 0x06002B60 RID: 11104 RVA: 0x00127BB4 File Offset: 0x00125FB4
	private string GetPlaceString()
	{
		int place = this.Model.Place;
		string result = place.ToString();
		// Zero or a negative place means no ranking yet, so a dash is shown instead of a number
		// such as 0.
		if (place < 1)
		{
			result = "--";
		}
		return result;
	}

	// Token: 0x06002B61 RID: 11105 RVA: 0x00127BE0 File Offset: 0x00125FE0
	private void SetTournamentState(ITournament model)
	{
		this.SetActiveState(this.InProgressLabel, model.State == TournamentCompletionState.InProgress);
		this.SetActiveState(this.CompletedLabel, model.State == TournamentCompletionState.Finished);
		this.SetActiveState(this.JoinLabel, model.State == TournamentCompletionState.NotStarted_Available);
		this.SetActiveState(this.FinalizingLabel, model.State == TournamentCompletionState.Finalizing);
		this.SetActiveState(this.ComingSoonLabel, model.State == TournamentCompletionState.NotStarted_Upcoming);
		this.SetActiveState(this.CurrentPlaceTitleGO, model.State != TournamentCompletionState.NotStarted_Upcoming);
		// Time left uses the first text for a running clock (in progress, available, finalizing)
		// and the second text for the finished case.
		bool flag = model.State == TournamentCompletionState.InProgress || model.State == TournamentCompletionState.NotStarted_Available || model.State == TournamentCompletionState.Finalizing;
		bool flag2 = model.State == TournamentCompletionState.Finished;
		this.TimeLeft.SetActive(flag, flag2, null, null);
		this.TimeToStart.SetActive(model.State == TournamentCompletionState.NotStarted_Upcoming, false, null, null);
		// Current place is shown before the end and the final place from finalizing on; the two
		// never show at once.
		this.CurrentPlace.SetActive(model.State == TournamentCompletionState.InProgress || model.State == TournamentCompletionState.NotStarted_Available || model.State == TournamentCompletionState.NotStarted_Upcoming, false, null, null);
		this.Place.SetActive(model.State == TournamentCompletionState.Finished || model.State == TournamentCompletionState.Finalizing, false, null, null);
		switch (model.State)
		{
		case TournamentCompletionState.InProgress:
			this.TimeLeft.SetText(true, 0, TournamentUtil.GetModelTime(model));
			// Place text is written only for PersonalBest tournaments; other types leave the place
			// fields as they were.
			switch (this.Model.Type)
			{
			case TournamentType.PersonalBest:
				this.CurrentPlace.SetText(true, 0, this.GetPlaceString());
				break;
			}
			break;
		case TournamentCompletionState.NotStarted_Available:
			this.TimeLeft.SetText(true, 0, TournamentUtil.GetModelTime(model));
			switch (this.Model.Type)
			{
			case TournamentType.PersonalBest:
				this.CurrentPlace.SetText(true, 0, "--");
				break;
			}
			break;
		case TournamentCompletionState.NotStarted_Upcoming:
			this.TimeToStart.SetText(true, 0, TournamentUtil.GetModelTime(model));
			switch (this.Model.Type)
			{
			case TournamentType.PersonalBest:
				this.CurrentPlace.SetText(true, 0, LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_PREVIEW_REWARDS", false));
				break;
			}
			break;
		case TournamentCompletionState.Finished:
			switch (this.Model.Type)
			{
			case TournamentType.PersonalBest:
				this.Place.SetText(true, 0, this.GetPlaceString());
				break;
			}
			// Index 1 is the finished text of TimeLeft; passing null keeps whatever text that mesh
			// already holds.
			this.TimeLeft.SetText(true, 1, null);
			break;
		case TournamentCompletionState.Finalizing:
			this.TimeLeft.SetText(true, 0, TournamentUtil.GetModelTime(model));
			switch (this.Model.Type)
			{
			case TournamentType.PersonalBest:
				this.Place.SetText(true, 0, this.GetPlaceString());
				break;
			}
			break;
		}
	}

	// Token: 0x06002B62 RID: 11106 RVA: 0x00127F48 File Offset: 0x00126348
	private void ShowTrophy(ITournament tournament)
	{
		// The trophy is built at most once per card and never while the leaderboard is loading;
		// both this and OnTransitionInComplete may call it, in either order.
		if (this.TrophyPlaceHolder != null && this._TrophyModel == null && !this._waitingForLeaderboard)
		{
			hhDictionary<TournamentTrophyColorType, ColorData> colors = tournament.Colors;
			// The trophy colors are read by key, so the tournament must define both Primary and
			// Secondary colors.
			this._TrophyModel = TournamentUtil.CreateTrophy(tournament.TrophyModelName, false, colors[TournamentTrophyColorType.Primary], colors[TournamentTrophyColorType.Secondary], this.TrophyPlaceHolder.transform, Vector3.zero, Vector3.zero);
		}
	}

	// Token: 0x06002B63 RID: 11107 RVA: 0x00127FBE File Offset: 0x001263BE
	public override void OnTransitionInComplete()
	{
		this.ShowTrophy(this.Model);
	}

	// Token: 0x06002B64 RID: 11108 RVA: 0x00127FD1 File Offset: 0x001263D1
	public override void Clear()
	{
		base.Clear();
		if (this._TrophyModel != null)
		{
			// The trophy reference is not cleared after Destroy, so a later ShowTrophy on this
			// card sees it as already built.
			UnityEngine.Object.Destroy(this._TrophyModel);
		}
		if (!this.GetIsModelFinished())
		{
			base.CancelInvoke("OnRepeat");
		}
		this.LoadingMask.SetActive(false);
	}

	// Token: 0x0400221F RID: 8735
	private GameObject _TrophyModel;

	// Token: 0x04002220 RID: 8736
	[SerializeField]
	private TextMeshProUGUI Title;

	// Token: 0x04002221 RID: 8737
	[SerializeField]
	private TournamentCardViewModel.TextData PlaceMatches;

	// Token: 0x04002222 RID: 8738
	[SerializeField]
	private TournamentCardViewModel.TextData Place;

	// Token: 0x04002223 RID: 8739
	[SerializeField]
	private TournamentCardViewModel.TextData CurrentPlace;

	// Token: 0x04002224 RID: 8740
	[SerializeField]
	private GameObject CurrentPlaceTitleGO;

	// Token: 0x04002225 RID: 8741
	[SerializeField]
	private TournamentCardViewModel.TextData MatchesLeft;

	// Token: 0x04002226 RID: 8742
	[SerializeField]
	private TournamentCardViewModel.TextData TimeLeft;

	// Token: 0x04002227 RID: 8743
	[SerializeField]
	private TournamentCardViewModel.TextData TimeLimit;

	// Token: 0x04002228 RID: 8744
	[SerializeField]
	private TournamentCardViewModel.TextData TimeToStart;

	// Token: 0x04002229 RID: 8745
	[SerializeField]
	private GameObject InProgressLabel;

	// Token: 0x0400222A RID: 8746
	[SerializeField]
	private GameObject CompletedLabel;

	// Token: 0x0400222B RID: 8747
	[SerializeField]
	private GameObject ComingSoonLabel;

	// Token: 0x0400222C RID: 8748
	[SerializeField]
	private GameObject FinalizingLabel;

	// Token: 0x0400222D RID: 8749
	[SerializeField]
	private GameObject JoinLabel;

	// Token: 0x0400222E RID: 8750
	[SerializeField]
	private GameObject TrophyPlaceHolder;

	// Token: 0x0400222F RID: 8751
	[SerializeField]
	private Button CardButton;

	// Token: 0x04002230 RID: 8752
	[SerializeField]
	private TournamentLoadingMask LoadingMask;

	// Token: 0x04002231 RID: 8753
	private bool _waitingForLeaderboard;

	// Token: 0x0200076E RID: 1902
	[Serializable]
	private class TextData
	{
		// Token: 0x06002B67 RID: 11111 RVA: 0x00128028 File Offset: 0x00126428
		public void SetActive(bool active1, bool active2 = false, string text1 = null, string text2 = null)
		{
			// The container stays visible while either text is active, and only toggles when its
			// state really changes.
			bool flag = active1 || active2;
			if (this.go != null && this.go.activeSelf != flag)
			{
				this.go.SetActive(flag);
			}
			this.SetText(active1, 0, text1);
			this.SetText(active2, 1, text2);
		}

		// Token: 0x06002B68 RID: 11112 RVA: 0x0012807C File Offset: 0x0012647C
		public void SetText(bool active, int index, string text = null)
		{
			// A missing mesh or an index past the array is ignored rather than thrown, so a card
			// with one text may still be passed index 1.
			if (this.textMeshes != null && this.textMeshes.Length > index && this.textMeshes[index] != null)
			{
				if (this.textMeshes[index].gameObject.activeSelf != active)
				{
					this.textMeshes[index].gameObject.SetActive(active);
				}
				// Text is only written when it differs, which avoids needless TextMesh Pro
				// rebuilds; null means keep the current text.
				if (active && text != null && this.textMeshes[index].text != text)
				{
					this.textMeshes[index].text = text;
				}
			}
		}

		// Token: 0x04002232 RID: 8754
		public TextMeshProUGUI[] textMeshes;

		// Token: 0x04002233 RID: 8755
		public GameObject go;
	}
}
