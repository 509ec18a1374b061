/*
 * Rewards card: a click opens the rewards list screen with PreviousScreenBehaviour.Add, then
 * notifies the callback.
 */
using System;

public class PlayModeRewardsCard : PlayModeCard
{
	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.Rewards;
	}

	public override void OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_RewardsList>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}
}
