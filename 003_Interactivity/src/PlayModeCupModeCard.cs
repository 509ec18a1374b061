/*
 * Cup mode card whose badge follows the badge manager's new-cup-group flag, re-read on each
 * Refresh; a click goes to cup mode and then notifies the callback.
 */
using dalnevex.soccer;
using System;
using UnityEngine;

public class PlayModeCupModeCard : PlayModeCard
{
	[SerializeField]
	private BadgeIcon NewRegionBadge;

	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.CupMode;
	}

	protected override void OnSetup()
	{
		this.NewRegionBadge.Set(BadgeManagerBehaviour.Instance.GetShowNewCupGroupBadge());
	}

	public override void Refresh()
	{
		this.OnSetup();
	}

	public override void OnClick()
	{
		ScreenManager.Instance.GoToCupMode();
		base.OnClick();
	}
}
