/*
 * Drives the cup ladder screen. OnSetup picks the cup from the passed key, or the view model's
 * current one, and clears what a previous showing left. It then finishes, starts or continues that
 * cup. Starting and continuing share ContinueCup, which refreshes games left, opponent, restart
 * cost and the standings table. Finishing ends the cup in the view model, queues rewards if the
 * user ranked first and arms the champion banner. The standings coroutine fills _MyRank and
 * WinnerTeam, which FinishCup, the transition callbacks and the Play button read later, while
 * _OverrideClearScreen keeps the screen built when it leaves for rewards or a match.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;

public class UIScreen_Ladder : UIScreen
{
	/// <summary>
	/// Setup model for this screen. An empty CupKey makes OnSetup fall back to the view model's
	/// current cup key, and SkipMyTeam sends the Play button to the tutorial pre-match flow instead
	/// of the main screen.
	/// </summary>
	public class SetupParams : IModel
	{
		public string Id { get; set; }
		public ICupViewModel ViewModel;
		public string CupKey;
		public bool SkipMyTeam;

		public SetupParams (ICupViewModel viewModel)
		{
			Id = "LadderSetupParams";
			ViewModel = viewModel;
			CupKey = string.Empty;
			SkipMyTeam = false;
		}
	}

	[SerializeField] private GameObject Table;
	[SerializeField] private GameObject TableRowPrefab;
	[SerializeField] private TMPro.TextMeshProUGUI GamesLeft;
	[SerializeField] private TMPro.TextMeshProUGUI OpponentName;
	[SerializeField] private GameObject OpponentContainer;
	[SerializeField] private LogoShield OpponentLogo;
	[SerializeField] private UnityEngine.UI.Image Flag;
	[SerializeField] private UnityEngine.UI.Button PlayButton;
	[SerializeField] private UnityEngine.UI.Button RestartButton;
	[SerializeField] private TMPro.TextMeshProUGUI PlayButtonText;
	[SerializeField] private GameObject GamesLeftContainer;
	[SerializeField] private GameObject RestartCostContainer;
	[SerializeField] private TMPro.TextMeshProUGUI RestartCostText;
	[SerializeField] private GameObject TrophyContainer;
	[SerializeField] private UnityEngine.UI.ScrollRect LadderScroller;

	[SerializeField] private TMPro.TextMeshProUGUI ChampionName;
	[SerializeField] private GameObject ChampionGameObject;
	[SerializeField] private LogoShield ChampionShield;

	private const string ROW_FLIP_ANIM = "UI_DailyTrophy_RowFlip";
	/// <summary>
	/// Cup key of the tutorial cup: ending it raises TutorialCompleteEvent, and finishing it makes
	/// Play go to the splash screen.
	/// </summary>
	private const string _tutorialKey = "tutorial";

	private ICupViewModel _ViewModel;
	private CupData _CupData;
	private string _CupKey;
	private int _MyRank;
	private string _MyTeamName;
	private GameObject[] _RowPrefabs = null;
	private GameObject _Trophy = null;
	private bool _OverrideClearScreen = false;
	private bool _IsCupFinished = false;
	/// <summary>
	/// Set by FinishCup on a win and cleared once Play requests the interstitial, so one win
	/// requests it at most once.
	/// </summary>
	private bool _DidWinCup = false;
	private bool _ShowChampion = false;
	/// <summary>
	/// Team at standings index 0, recorded by RefreshTableData and shown in the champion banner.
	/// </summary>
	private TeamEntryData WinnerTeam = null;

	private SortedList<int, TeamEntryData> _TeamEntries;
	private bool _SkipMyTeam;

	protected override void OnBackButtonUndefined()
	{
		ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
	}

	/// <summary>
	/// Load Data passed in through UIScreen
	/// </summary>
	/// <param name="model">Assumes a SetupParams is always passed in</param>
	protected override void OnSetup(IModel model, bool cachedModel)
	{
		// The direct cast throws InvalidCastException if any other model type is passed in.
		SetupParams viewModel = (SetupParams) model;
		string cupKey = (string.IsNullOrEmpty(viewModel.CupKey)) ? viewModel.ViewModel.GetCurrentCupKey() : viewModel.CupKey;
		_ViewModel = viewModel.ViewModel;
		_CupData = _ViewModel.GetCupData(cupKey);
		_SkipMyTeam = viewModel.SkipMyTeam;

		_CupKey = cupKey;
		_ShowChampion = false;
		WinnerTeam = null;

		// Old rows, trophy and flag sprite are released before the new cup's are loaded, because
		// OnTransitionOutComplete skips clearing while _OverrideClearScreen is set.
		ClearScreen();
		SetToDefault();

		// Set Background
		SetGroupFlag(_CupData.GroupKey);
		// Set Trophy
		ShowTrophyModel();

		_IsCupFinished = false;

		// A completed cup takes priority. A cup that is neither complete nor active is started
		// first, and both remaining paths end in ContinueCup.
		if (_ViewModel.GetIsCupComplete(_CupKey))
		{
			FinishCup();
		}
		else if (!_ViewModel.GetIsCupActive(_CupKey))
		{
			StartNewCup();
		}
		else
		{
			ContinueCup();
		}

		// Disable restart button for tutorial sequence
		if(TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
		{
			// Runs after the branch above, so it overrides ContinueCup turning the restart button
			// on.
			RestartButton.gameObject.SetActive(false);
		}
	}

	private void ShowTrophyModel()
	{
		// The trophy prefab is loaded from Resources by model name, created at y 2000, then moved
		// under TrophyContainer with local position reset to zero.
		string trophyPath = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName;
		_Trophy = (GameObject) GameObject.Instantiate(Resources.Load(trophyPath), new Vector3(0,2000,0), Quaternion.identity);
		_Trophy.animation.enabled = true;
		if(_Trophy != null && TrophyContainer != null)
		{
			_Trophy.transform.SetParent (TrophyContainer.transform, false);
			_Trophy.transform.localPosition = Vector2.zero;
		}
	}

	public override void OnSceneBecameVisible()
	{
		if (_ShowChampion)
		{
			// While the champion banner is pending, the top menu is hidden again each time the
			// screen becomes visible, as FinishCup hid it too.
			ScreenManager.Instance.HideOverlay<UIOverlay_TopMenu>(DEFAULT_TRANSITION_OUT);
		}
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();

		// Reset on every entry, so a later exit clears the screen unless ShowRewards or the Play
		// button sets it again.
		_OverrideClearScreen = false;

		if (_ShowChampion)
		{
			// OnPreTransitionOut turns the banner off, so each return to the screen refills it and
			// replays the title animation.
			if (!ChampionGameObject.activeSelf)
			{
				ChampionName.text = WinnerTeam.Name;
				ChampionShield.AssignColorSet(WinnerTeam.Team);
				StartCoroutine(ShowChampionTitle());
			}

			// FinishCup hides Play on a win; it comes back here once the screen has fully
			// transitioned in.
			if (!PlayButton.gameObject.activeSelf)
			{
				PlayButton.interactable = true;
				PlayButton.gameObject.SetActive(true);
			}
		}
	}

	private IEnumerator ShowChampionTitle()
	{
		// Give the screen time to load
		yield return new WaitForSeconds(0.5f); 

		// Skips the animation if navigation moved to another scene during the half-second wait.
		if (ScreenManager.Instance.NextScene == Scenes.Ladder)
		{
			animation.Play("UI_Ladder_ChampionsTitle_In");
		}
	}

	public override void OnPreTransitionOut()
	{
		base.OnPreTransitionOut();

		if (WinnerTeam != null)
		{
			ChampionGameObject.SetActive(false);
		}
	}

	public override void OnTransitionOutComplete()
	{
		base.OnTransitionOutComplete();

		if (!_OverrideClearScreen)
		{
			ClearScreen();
		}
	}

	private void SetToDefault()
	{
		if (OpponentContainer != null)
		{
			OpponentContainer.SetActive(false);
		}

		if (GamesLeft != null)
		{
			GamesLeft.gameObject.SetActive(false);
		}

		if (RestartButton != null)
		{
			RestartButton.gameObject.SetActive(true);
		}
	}

	private void ClearScreen()
	{
		StopCoroutine(RefreshTableData());

		if (_RowPrefabs != null)
		{
			foreach (GameObject row in _RowPrefabs)
			{
				Destroy(row);
			}
		}

		if (_Trophy != null)
		{
			Destroy(_Trophy);
		}

		if (Flag.sprite != null)
		{
			Resources.UnloadAsset(Flag.sprite);
		}
	}

	private void SetGroupFlag(string groupKey)
	{
		if (Flag != null)
		{
			// No matching group or an empty image name leaves the current sprite unchanged.
			string flagName = GetFlagName (groupKey);
			string backgroundPath = string.IsNullOrEmpty (flagName) ? string.Empty : string.Format("dortelor/cupsart/{0}", flagName);
			if (!string.IsNullOrEmpty (backgroundPath))
			{
				Flag.sprite = Resources.Load<Sprite>(backgroundPath);
			}
		}
	}

	private string GetFlagName(string groupKey)
	{
		// Returns the background image of the first group whose key matches, or null when none
		// does.
		foreach (CupGroupData group in _ViewModel.GetCupGroups (true))
		{
			if (group.Key == groupKey)
			{
				return group.Data.BackgroundImage;
			}
		}
		return null;
	}

	private void StartNewCup()
	{
		_ViewModel.StartCup(_CupKey);
		ContinueCup();
	}

	private void ContinueCup()
	{
		if (GamesLeftContainer != null)
		{
			GamesLeftContainer.SetActive(true);
		}

		if (OpponentContainer != null)
		{
			OpponentContainer.SetActive(true);
		}

		if (RestartButton != null)
		{
			RestartButton.gameObject.SetActive(true);
		}

		if (PlayButtonText != null)
		{
			PlayButtonText.text = ZendaTro.LocalizationHelper.Localize("FE_Next", "Buttons");
		}

		RefreshCupData();
	}

	private void FinishCup()
	{
		ScreenManager.Instance.HideOverlay<UIOverlay_TopMenu>(DEFAULT_TRANSITION_OUT);
		// StartCoroutine runs RefreshTableData up to its first yield before returning, so _MyRank
		// and WinnerTeam are already set for the rank check below.
		StartCoroutine(RefreshTableData());

		if (OpponentContainer != null)
		{
			OpponentContainer.gameObject.SetActive(false);
		}

		if (RestartButton != null)
		{
			RestartButton.gameObject.SetActive(false);
		}

		if (GamesLeftContainer != null)
		{
			GamesLeftContainer.gameObject.SetActive(false);
		}

		if (PlayButtonText != null)
		{
			PlayButtonText.text = ZendaTro.LocalizationHelper.Localize("FE_EndCup", "Buttons");
		}

		// Copied into a new list so the trophy reward can be inserted in front.
		List<GeneralReward> rewards = new List<GeneralReward>(_ViewModel.GetCupRewards(_CupKey));

		// If you won
		if (_MyRank == 0)
		{
			// _MyRank 0 is the first standings index, i.e. rank 1. The top menu is locked and Play
			// hidden until OnTransitionInComplete shows Play again.
			ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.NonInteractive);
			PlayButton.interactable = false;
			PlayButton.gameObject.SetActive(false);
			ChampionName.text = _MyTeamName;

			GeneralReward trophyReward = new GeneralReward();
			trophyReward.TrophyType = TrophyRewardType.Cup;
			trophyReward.TrophyModelName = _CupData.Data.TrophyInfo.ModelName;

			string CupWinSentence = I2.Loc.LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_PLAYER_WIN", false);
			// The localized sentence carries an [x] placeholder that the cup title replaces.
			CupWinSentence = CupWinSentence.Replace("[x]", _CupData.Data.Title);


			trophyReward.Title = CupWinSentence;
			rewards.Insert(0, trophyReward);
			_DidWinCup = true;

			StartCoroutine(ShowRewards(rewards));
		}

		// Make the Ladder Ready for animating champions
		_ShowChampion = true;
		// Set for every finished cup, won or not, so the champion banner shows and Play leaves the
		// ladder.
		_IsCupFinished = true;

		EndCup();
	}

	private void RestartCup()
	{
		ModalDialogManager.Instance.ShowRestartCupDialog(Scenes.Ladder, _ViewModel, _CupKey);
	}

	private void RefreshGamesLeft()
	{
		if (GamesLeft != null)
		{
			GamesLeft.gameObject.SetActive(true);
			GamesLeft.text = _ViewModel.GetCupMatchesLeftCount(_CupKey).ToString();
		}
	}

	private void RefreshNextOpponent()
	{
		TeamData nextTeam = _ViewModel.GetNextCupOpponent(_CupKey);

		// With no next opponent, the opponent container stays as ContinueCup set it.
		if (nextTeam == null)
		{
			return;
		}

		if (OpponentContainer != null)
		{
			OpponentContainer.SetActive (true);
			if (OpponentName != null)
			{
				OpponentName.text = nextTeam.name;
			}
			if (OpponentLogo != null)
			{
				OpponentLogo.AssignColorSet(nextTeam);
			}
		}
	}

	private void RefreshRestartCost()
	{
		if (RestartCostText != null)
		{
			MatchInfoData info = _ViewModel.GetRestartCost();
			// Only a Premium cost is shown; any other cost hides the cost container, and nothing
			// changes when RestartCostText is unassigned.
			if (info.currencyCost.ContainsKey(CurrencyType.Premium))
			{
				RestartCostText.text = _ViewModel.GetRestartCost().currencyCost[CurrencyType.Premium].ToString();
			}
			else if (RestartCostContainer != null)
			{
				RestartCostContainer.SetActive(false);
			}
		}
	}

	private void RefreshCupData()
	{
		RefreshGamesLeft ();
		StartCoroutine (RefreshTableData ());
		RefreshNextOpponent ();
		RefreshRestartCost ();
	}


	private IEnumerator ShowRewards(List<GeneralReward> rewards)
	{
		// An empty list fails the assertion and shows nothing.
		bool validRewardCount = rewards.Count > 0;
		Debug.Assert(validRewardCount, string.Format("Attempting to show {0} rewards!", rewards.Count));
		if (validRewardCount)
		{
			yield return new WaitForSeconds(3f);
			// Set after the three-second wait so leaving for the rewards screen keeps this ladder
			// built.
			_OverrideClearScreen = true;
			ScreenManager.Instance.PresentGeneralRewards(rewards, true, delegate(UIScreen ladderScreen)
			{
			}
			);
		}
	}

	public override string GetDisplayName()
	{
		// Cup title with spaces removed, e.g. "Summer Cup" becomes "SummerCup".
		return _CupData.Data.Title.Replace(" ", string.Empty);
	}

	// Helper Functions

	private void EndCup()
	{
		// Read before ending so the assertion message can tell whether no cup or a different cup
		// was active.
		string activeCup = _ViewModel.GetCurrentCupKey();
		bool success = _ViewModel.EndCup(_CupKey);
		Debug.Assert(success, (string.IsNullOrEmpty(activeCup)) ? "Failed to end cup because none are active!" : 
			string.Format("Failed to end up because the provided ({0}) key doesn't match the active key ({1})", _CupKey, activeCup));

		// Checking if this is tutorial cup
		if(_CupKey == _tutorialKey)
			EventManager.Raise(new TutorialCompleteEvent());
	}

	private IEnumerator RefreshTableData()
	{

		_TeamEntries = _ViewModel.GetCurrentCupStandings(_CupKey).Teams;
		// One row object is duplicated per team; standings are fetched again below for the user's
		// index.
		_RowPrefabs = GameObjectFactory.Duplicate(TableRowPrefab, _TeamEntries.Count);
		_MyRank = _ViewModel.GetCurrentCupStandings(_CupKey).UserIndex;

		RectTransform myRect = null;

		int numOfTeams = _TeamEntries.Keys.Count;
		// Populate Rows
		for(int i = 0; i < numOfTeams; i++)
		{
			// SortedList is indexed here by key, so keys must run 0 to Count-1; a missing key
			// throws KeyNotFoundException.
			TeamEntryData team = _TeamEntries[i];
			if (i == 0)
			{
				WinnerTeam = team;
			}

			if (_RowPrefabs[i] != null)
			{
				// Displayed rank is index plus one, and only the user's row is highlighted.
				if (i == _MyRank)
				{
					_RowPrefabs[i].GetComponent<LadderRowView>().Setup(i + 1, _TeamEntries[i], true);
				}
				else
				{
					_RowPrefabs[i].GetComponent<LadderRowView>().Setup(i + 1, _TeamEntries[i], false);
				}
				_RowPrefabs[i].transform.localPosition = Vector3.zero;
				_RowPrefabs[i].transform.SetParent (Table.transform, false);
				myRect = _RowPrefabs[i].RectTransform();
				_RowPrefabs[i].animation.Play(ROW_FLIP_ANIM);

				// Rows appear one every 0.15 s, so 20 teams take 3 s to fill.
				yield return new WaitForSeconds(0.15f);


				// Follows the fill from the tenth row up to four rows below the user's: with
				// _MyRank 12 it scrolls for rows 9 to 16, with _MyRank 2 not at all.
				if (i > 8 && i <= _MyRank + 4)
				{
					ScrollToRow(i, numOfTeams);
				}
			}
		}
		yield return null;
	}

	private void ScrollToRow(int rowNum, int totalRows)
	{
		LadderScroller.verticalNormalizedPosition = rowNum/totalRows;
	}

	// Tutorial Play button callback
	public void OnTutorialPlayButton()
	{
		// Reads the view model through InterfaceInjector, then passes the next match's difficulty,
		// opponent and cup data to the pre-match screen, which goes on the history stack.
		CupStandingsData standings = InterfaceInjector.GetInterface<ICupViewModel>().GetCurrentCupStandings(_CupKey);
		CupMatchInitParams nextMatch = InterfaceInjector.GetInterface<ICupViewModel>().GetCurrentCupMatchInitParams(_CupKey, true);

		ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(
			DEFAULT_TRANSITION_IN,
			DEFAULT_TRANSITION_OUT,
			delegate (UIScreen_PreMatchFlow preMatchflowScreen) {	
				UIScreen_PreMatchFlow.SetupParams setupParams = new UIScreen_PreMatchFlow.SetupParams ();
				setupParams.OpponentDifficulty = nextMatch.OpponentDifficulty;
				setupParams.OpponentData = nextMatch.OpponentData;
				setupParams.GameType = GameType.CUP_MODE;
				setupParams.CupData = new UIScreen_PreMatchFlow.SetupParams.CupModeData ();
				setupParams.CupData.Set (nextMatch);
				preMatchflowScreen.Setup (setupParams);
			},
			addToHistoryStack:true);
	}

	public void OnClickPlayButton()
	{
		// A finished cup leaves the ladder: the tutorial cup goes to the splash screen, any other
		// back to cup mode, and the top menu is shown in both cases.
		if (_IsCupFinished)
		{
			if (_CupKey != _tutorialKey)
			{
				if (_DidWinCup)
				{
					// Try to show interstial on win
					InterstitialManager.Instance.RequestInterstitial();

					_DidWinCup = false;
				}
				// Go back to cup mode
				ScreenManager.Instance.GoToCupMode();
			}
			else
			{
				ScreenManager.Instance.ShowScreen<UIScreen_Splash>(
					DEFAULT_TRANSITION_IN,
					DEFAULT_TRANSITION_OUT);
			}
			ScreenManager.Instance.ShowScreen<UIOverlay_TopMenu>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);

		}

		else if (_SkipMyTeam)
		{
			OnTutorialPlayButton();
		}

		else // Cup not finished yet so this is to play next cup match.
		{
			// Keeps the ladder built while the cup match runs, so OnTransitionOutComplete skips
			// ClearScreen.
			_OverrideClearScreen = true;
			ScreenManager.Instance.ShowScreen<UIScreen_Main>(
				DEFAULT_TRANSITION_IN,
				DEFAULT_TRANSITION_OUT,
				delegate (UIScreen_Main screen) {	
					screen.Setup (new UIScreen_Main.SetupParams (UIScreen_Main.MainScreenState.CupMatch));
				}
			);
		}
	}

	public void OnClickRestartButton()
	{
		RestartCup();
	}
}
