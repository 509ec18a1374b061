/*
 * Daily reward card: on click it fetches the injected daily reward interface and opens the daily
 * reward screen, handing that interface to the screen through its setup delegate.
 */
using System;
using UnityEngine;
using ClientInterfaces;

public class PlayModeDailyReward : PlayModeCard
{
	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.DailyReward;
	}

	public override void OnClick()
	{
		IDailyReward dailyRewardView = InterfaceInjector.GetInterface<IDailyReward>();
		ScreenManager.Instance.ShowScreen<UIScreen_DailyReward>("Default_In", "Default_Out", delegate(UIScreen_DailyReward screen)
		{
			UIScreen_DailyReward.SetupParams setupParams = new UIScreen_DailyReward.SetupParams(dailyRewardView);
			screen.Setup(setupParams);
		}, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}
}
