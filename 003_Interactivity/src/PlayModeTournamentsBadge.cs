/*
 * Tournament badge that keeps a list of tournaments that are in progress or not yet started but
 * available. It hides when there are none, shows title and time for one, or a localized count for
 * several, and OnRepeat rebuilds the list.
 */
using System;
using System.Collections.Generic;
using I2.Loc;

public class PlayModeTournamentsBadge : PlayModeBadge
{
	private List<ITournament> _validTournaments;

	private ITournamentManager _tournamentMgr;

	private Action _onClickCB;

	/// <summary>
	/// Sets the manager and the list that SetupHelper and OnRepeat read, so it must run before
	/// either of them.
	/// </summary>
	public void Setup(ITournamentManager tournamentManager, Action onClickCB)
	{
		_tournamentMgr = tournamentManager;
		_onClickCB = onClickCB;
		_validTournaments = new List<ITournament>();
		SetupHelper();
		StartRepeat();
	}

	private void SetupHelper()
	{
		_validTournaments.Clear();
		foreach (ITournament tournament in _tournamentMgr.Tournaments)
		{
			if (GetIsValidState(tournament.State))
			{
				_validTournaments.Add(tournament);
			}
		}
		int count = _validTournaments.Count;
		bool active = count > 0;
		base.gameObject.SetActive(active);
		if (!active)
		{
			return;
		}
		if (_validTournaments.Count == 1)
		{
			SetText(_validTournaments[0].Title, TournamentUtil.GetModelTime(_validTournaments[0]));
			return;
		}
		// Any "[x]" in the term is replaced with the count, and the count is also passed to
		// string.Format as {0}, so with 3 tournaments both become 3.
		string text = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_BADGE_MULTIPLE", false);
		text = text.Replace("[x]", _validTournaments.Count.ToString());
		SetText(string.Format(text, _validTournaments.Count), string.Empty);
	}

	private bool GetIsValidState(TournamentCompletionState state)
	{
		return state == TournamentCompletionState.InProgress || state == TournamentCompletionState.NotStarted_Available;
	}

	public override void OnClick()
	{
		if (_onClickCB != null)
		{
			_onClickCB();
		}
	}

	protected override void OnRepeat()
	{
		SetupHelper();
	}
}
