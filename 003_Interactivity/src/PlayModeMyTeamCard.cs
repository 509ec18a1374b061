/*
 * My team card that shows train, combine and swap badges derived from one team badge type, plus
 * the team's record as text, and opens the main screen in its Manage state on click.
 */
using dalnevex.soccer;
using System;
using TMPro;
using UnityEngine;

public class PlayModeMyTeamCard : PlayModeCard
{
	[SerializeField]
	private BadgeIcon TrainBadge;

	[SerializeField]
	private BadgeIcon CombineBadge;

	[SerializeField]
	private BadgeIcon SwapBadge;

	[SerializeField]
	private TextMeshProUGUI TeamRating;

	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.MyTeam;
	}

	protected override void OnSetup()
	{
		// The badge type is read once per setup and passed to each of the three static visibility
		// checks.
		BadgeManagerBehaviour.BadgeType teamBadgeType = BadgeManagerBehaviour.Instance.GetTeamBadgeType();
		bool val = BadgeManagerBehaviour.GetIsTrainBadgeVisible(teamBadgeType);
		bool val2 = BadgeManagerBehaviour.GetIsCombineBadgeVisible(teamBadgeType);
		bool val3 = BadgeManagerBehaviour.GetIsSwapBadgeVisible(teamBadgeType);
		// The rating label is optional, but the three badges are not null-checked, so all of them
		// must be assigned.
		if (this.TeamRating != null)
		{
			this.TeamRating.text = Manager<GameStateManager>.Instance.GetMyTeamData().record.ToString();
		}
		this.TrainBadge.Set(val);
		this.CombineBadge.Set(val2);
		this.SwapBadge.Set(val3);
	}

	public override void Refresh()
	{
		this.OnSetup();
	}

	public override void OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_Main>("Default_In", "Default_Out", delegate(UIScreen_Main ScreenMain)
		{
			UIScreen_Main.SetupParams setupParams = new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Manage);
			ScreenMain.Setup(setupParams);
		}, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}
}
