/*
 * Daily trophy card: a click opens the daily trophy screen with PreviousScreenBehaviour.Add, then
 * notifies the callback.
 */
using System;

public class PlayModeDailyTrophyCard : PlayModeCard
{
	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.DailyTrophy;
	}

	public override void OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_DailyTrophy>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}
}
