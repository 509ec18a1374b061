/*
 * Shows a tournament leaderboard. OnSetup takes the tournament manager, draws the rows around the
 * user, highlights and scrolls to the user's row and loads the banner. While the tournament is
 * unfinished, OnRepeat updates time and status every second. The home and top buttons rebuild the
 * list from the near-me or top rows, and leaving the screen destroys the rows and stops the
 * repeat.
 */
using UnityEngine;
using ZendaTro;
using System.Collections.Generic;
using dortelor.tech;

public class UIScreen_Leaderboard : UIScreen
{
	private List<GameObject> LeaderboardRows;

	[SerializeField] private TMPro.TextMeshProUGUI GamesLeft;
	[SerializeField] private TMPro.TextMeshProUGUI TimeLeft;
	[SerializeField] private GameObject LeaderboardRowPrefab;
	[SerializeField] private GameObject LeaderboardVerticalLayout;
	[SerializeField] private UnityEngine.UI.ScrollRect LeaderboardScroller;
	[SerializeField] private LeaderboardRowViewModel MyRow;
	[SerializeField] private TournamentBannerImage BannerImage;
	[SerializeField] private GameObject CompletedContainer;
	[SerializeField] TMPro.TextMeshProUGUI CompletedText;

	private ILeaderboardModel _LBModel;
	private ITournamentManager _TournamentManager;

	protected override void Awake()
	{
		// The banner is prepared before the base Awake runs.
		BannerImage.OnAwake();
		base.Awake();
	}

	protected override void OnBackButtonUndefined()
	{
		ScreenManager.Instance.GoBackToScreen(Scenes.TournamentMain);
	}

	/// <summary>
	/// Load Data passed in through UIScreen
	/// </summary>
	protected override void OnSetup(IModel model, bool cachedModel)
	{
		ITournamentManager tournamentManager = (ITournamentManager) model;
		// A null model leaves the screen as it was; an object of another type throws on the cast.
		if (tournamentManager == null)
		{
			return;
		}
		_TournamentManager = tournamentManager;

		_LBModel = _TournamentManager.SelectedTournament.Leaderboard;

		UpdateTime();
		

		if (_LBModel != null)
		{
			PopulateLeaderboard(_LBModel.NearMeRows, _LBModel.MyIndexInNearMe);

			// A negative index means the user is not among the near-me rows, so the own-rank row
			// and scroll are skipped.
			if (_LBModel.MyIndexInNearMe >= 0)
			{
				PopulateMyRank(_LBModel.NearMeRows[_LBModel.MyIndexInNearMe] );
				ScrollToRow(_LBModel.NearMeRows.Length,_LBModel.MyIndexInNearMe);
			}
		}

		StartCoroutine(BannerImage.Set(_TournamentManager.SelectedTournament.BannerName));

		if (!_TournamentManager.SelectedTournament.GetIsFinished())
		{
			// OnRepeat runs at once, then every second until it cancels itself when the tournament
			// finishes.
			InvokeRepeating("OnRepeat", 0, 1f);
		}
	}

	private void UpdateTime()
	{
		ITournament selectedTournament = _TournamentManager.SelectedTournament;

		// Refreshed first so State and the model time are current.
		selectedTournament.Refresh();

		// The completed banner shows for both Finalizing and Finished; only Finished also forces
		// the time to 00:00:00.
		CompletedContainer.SetActive(selectedTournament.State == TournamentCompletionState.Finalizing ||
		                             selectedTournament.State == TournamentCompletionState.Finished);

		if (TimeLeft != null)
		{
			TimeLeft.text = selectedTournament.GetModelTime();
		}

		switch (selectedTournament.State)
		{
			case TournamentCompletionState.Finished:
			{
				if (CompletedText != null)
				{
					CompletedText.text = I2.Loc.LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_COMPLETED", false);
				}

				if (TimeLeft != null)
				{
					TimeLeft.text = System.TimeSpan.Zero.ToString();
				}
			}
				break;
			case TournamentCompletionState.Finalizing:
			{
				if (CompletedText != null)
				{
					CompletedText.text = I2.Loc.LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_SELECT_STATUS_FINALIZING", false);
				}
			}
				break;
		}	
	}

	private void OnRepeat()
	{
		UpdateTime();

		if (_TournamentManager.SelectedTournament.GetIsFinished())
		{
			CancelInvoke("OnRepeat");
		}
	}

	private void PopulateMyRank(ILeaderboardItemModel row)
	{
		if (row != null)
		{
			LeaderboardRowViewModel rowView = MyRow.GetComponent<LeaderboardRowViewModel>();

			if (rowView != null)
			{
				rowView.Setup(row);
			}
		}
	}

	public void PopulateLeaderboard(ILeaderboardItemModel[] rows, int myIndex)
	{
		// Null rows keep the list already shown.
		if (rows == null)
		{
			return;
		}

		ClearLeaderboard();

		LeaderboardRows = new List<GameObject>();

		for(int i = 0; i < rows.Length; i++)
		{
			GameObject row = Instantiate(LeaderboardRowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			LeaderboardRowViewModel rowView = row.GetComponent<LeaderboardRowViewModel>();
			if (rowView != null)
			{
				// A myIndex of -1 highlights no row.
				if (i == myIndex)
				{
					rowView.Setup(rows[i], true);
				}
				else
				{
					rowView.Setup(rows[i], false);
				}
			}
			row.transform.SetParent(LeaderboardVerticalLayout.transform, false);
			LeaderboardRows.Add(row);

		}
	}

	private void ClearLeaderboard()
	{
		if (LeaderboardRows != null)
		{
			foreach (GameObject x in LeaderboardRows)
			{
				Destroy(x);
			}
		}
	}

	public void Clear ()
	{
		ClearLeaderboard();
		BannerImage.Clear();

		// Cancels only when unfinished, the same condition under which OnSetup started the repeat.
		if (!_TournamentManager.SelectedTournament.GetIsFinished())
		{
			CancelInvoke("OnRepeat");
		}	
	}

	public void OnClickHomeButton()
	{
		if (_LBModel == null)
		{
			return;
		}
		PopulateLeaderboard(_LBModel.NearMeRows, _LBModel.MyIndexInNearMe);
		ScrollToRow(_LBModel.NearMeRows.Length,_LBModel.MyIndexInNearMe);
	}

	public void OnClickTopButton()
	{
		if (_LBModel == null)
		{
			return;
		}
		PopulateLeaderboard(_LBModel.TopRows, _LBModel.MyIndexInTop);
		if (_LBModel.TopRows != null && _LBModel.TopRows.Length > 0)
		{
			ScrollToRow(_LBModel.TopRows.Length, 0);
		}
	}

	public override void OnTransitionOutComplete()
	{
		base.OnTransitionOutComplete();

		Clear();
	}

	public override string GetDisplayName ()
	{
		return "EVENTS_" + SceneType.ToString();
	}

	private void ScrollToRow(int totalRows, int rowNum)
	{
		// Maps a row to a scroll position where 1 is the top: row 3 of 10 gives 1 - 0.3 = 0.7, row
		// 0 gives 1. Arguments are total first, then row.
		LeaderboardScroller.verticalNormalizedPosition = 1f - (float)rowNum / totalRows;
	}
}
