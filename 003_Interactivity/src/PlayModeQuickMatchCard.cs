/*
 * Quick match card that reads the match info from tuning on click. If the team is over its card
 * limit, it shows the card-limit dialog; otherwise it opens the find-opponents overlay, which
 * leads on to opponent selection.
 */
using ZendaTro;
using System;

public class PlayModeQuickMatchCard : PlayModeCard
{
	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.QuickMatch;
	}

	public override void OnClick()
	{
		MatchInfoData matchInfo = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.quickmatch.MatchInfo;
		int energyCost = matchInfo.energyCost;
		EnergyType energyType = matchInfo.energyType;
		bool flag = true;
		if (dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetMyTeamData().IsPlayerOverCardLimit())
		{
			// Pressing OK in the dialog puts the main screen into its Manage state, and the click
			// callback is not notified on this path.
			Action okAction = delegate
			{
				ScreenManager.Instance.GetScreen<UIScreen_Main>().Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Manage));
			};
			ModalDialogManager.Instance.ShowCardLimitExceededDialog(okAction, null);
		}
		else if (!flag)
		{
			ModalDialogManager.Instance.ShowEnergyDialog(energyType);
		}
		else
		{
			ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>("Default_In", "Default_Out", delegate(UIOverlay_FindOpponents findOpponentsScreen)
			{
				// The overlay runs with a DummyMatchmaker built with 4, and when it closes the
				// select-opponent screen is shown with default setup parameters.
				UIOverlay_FindOpponents.SetupParams setupParams = new UIOverlay_FindOpponents.SetupParams(new DummyMatchmaker(4));
				setupParams.CloseCallback = delegate(IMatchmaker matchmaker)
				{
					ScreenManager.Instance.ShowScreen<UIScreen_SelectOpponentQuickMatch>("Default_In", "Default_Out", delegate(UIScreen_SelectOpponentQuickMatch oppSelect)
					{
						oppSelect.Setup(new UIScreen_SelectOpponentQuickMatch.SetupParams());
					}, true, false, PreviousScreenBehaviour.Add, null);
				};
				findOpponentsScreen.Setup(setupParams);
			}, true, false, PreviousScreenBehaviour.Add, null);
			base.OnClick();
		}
	}
}
