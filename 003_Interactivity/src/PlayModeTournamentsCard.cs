/*
 * Tournaments card that wires its badge to the tournament manager and to this card's OnClick, and
 * reports the click only when the tournament mode screen was opened.
 */
using System;
using UnityEngine;

public class PlayModeTournamentsCard : PlayModeCard
{
	[SerializeField]
	private PlayModeTournamentsBadge tournamentBadge;

	protected override void OnSetup()
	{
		this.tournamentBadge.Setup(TournamentManager.Instance(), new Action(this.OnClick));
	}

	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.Tournaments;
	}

	public override void OnClick()
	{
		bool _did_something = TournamentUtil.TryGoToTournamentModeScreen(PreviousScreenBehaviour.Add);
		if (_did_something)
		{
			base.OnClick();
		}
	}
}
