/*
 * Options card: a click opens the options screen with PreviousScreenBehaviour.Add, then notifies
 * the callback.
 */
using System;

public class PlayModeOptionsCard : PlayModeCard
{
	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.Options;
	}

	public override void OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_Options>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add, null);
		base.OnClick();
	}
}
