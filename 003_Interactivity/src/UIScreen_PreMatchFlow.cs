/*
 * Runs the pre-match screen. OnSetup reads a SetupParams model, hands the opponent and cup data to
 * MatchFlowBehaviour, fills the team labels and rank widgets, and runs the CreateMatchInput
 * transform on the game state. On success it starts BeginLoadingVisualization; on failure it
 * raises a message box that leads back to the splash screen. Once the scene is visible,
 * startLoadingCharacters is invoked after one second, and its callback lowers
 * _pendingPlayerLoadCount, which the coroutine polls alongside a two-second timer. When both have
 * run out, the coroutine hides other screens, swaps the audio scene and calls
 * OnMatchFlowButtonClick, which opens the card-select or match-flow screen according to the stored
 * version.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using dortelor.tech;
using dalnevex.soccer;
using MatchFlowUtil = dalnevex.soccer.MatchFlowUtil;
using System;

public class UIScreen_PreMatchFlow : UIScreen
{
	/// <summary>
	/// Model passed to OnSetup, which casts the IModel to this type. Left unchanged, it describes a
	/// quick match using the regular card-select version, with no cup or tournament data and the
	/// difficulty string "Parity".
	/// </summary>
	public class SetupParams : IModel
	{
		public class CupModeData
		{
			public string OpponentTeamId;
			public Dictionary<ZendaTro.TeamType, int> TeamRanks;
			public ZendaTro.SeasonRecord UserRecord;
			
			public CupModeData()
			{
				OpponentTeamId = string.Empty;
				TeamRanks = null;
				UserRecord = null;
			}

			/// <summary>
			/// Assigns the three values from the init params, so the TeamRanks dictionary is shared
			/// with the caller rather than copied.
			/// </summary>
			public void Set(CupMatchInitParams initParams)
			{
				OpponentTeamId =initParams.OpponentTeamId;
				TeamRanks=initParams.TeamRanks;
				UserRecord=initParams.UserRecord;
			}
		}
		public ZendaTro.GameStateData OpponentData;
		public ZendaTro.GameType GameType;
		public MatchFlowUtil.Version Version;
		/// <summary>
		/// Null outside cup mode, in which case OnSetup hides both rank widgets and leaves the cup
		/// opponent id empty.
		/// </summary>
		public SetupParams.CupModeData CupData;
		/// <summary>
		/// Null when no tournament applies, in which case tournamentId is sent as an empty string.
		/// </summary>
		public TournamentData TournData;
		public string OpponentDifficulty;

		public string Id { get; set; }

		public SetupParams()
		{
			OpponentData = null;
			GameType = ZendaTro.GameType.QUICK_MATCH;
			Version = MatchFlowUtil.Version.Regular;
			CupData = null;
			TournData = null;
			OpponentDifficulty = "Parity";
			Id = "PreMatchSetupParams";
		}
		public class TournamentData
		{
			public string id;
		}
	}
	//=========================scenes that are allowed to load over match flow menu===============
	private List<Scenes> matchFlowScenes = new List<Scenes> {Scenes.MatchFlowCardSelect, Scenes.MatchFlow, Scenes.ModalDialog, Scenes.Customize};

	/// <summary>
	/// Minimum time in seconds that the loading bar runs, and the delay between its updates, which
	/// gives about 40 passes through the loop.
	/// </summary>
	private const float LOADING_DURATION = 2.0f;
	private const float LOADING_INTERVAL = 0.05f;

	[SerializeField]
	private TMPro.TextMeshProUGUI _loadingMessage;

	[SerializeField]
	private UnityEngine.UI.Image _loadingImage;

	[System.Serializable]
	public class TeamData
	{
		[SerializeField]
		public TMPro.TextMeshProUGUI Name;
		[SerializeField]
		public TMPro.TextMeshProUGUI Record;

		/// <summary>
		/// Shows the name and record from the proxy's userTeam. OnSetup passes both the user proxy
		/// and the opponent proxy here, so for the opponent this field holds the opponent's team.
		/// </summary>
		public void Set(ZendaTro.GameStateProxy proxy)
		{
			Name.text = proxy.userTeam.name;
			Record.text = proxy.userTeam.record.ToString();
		}
		public void Set(ZendaTro.MatchInputData.Team team)
		{
			Name.text = team.name;
			Record.text = team.record.ToString();
		}
		public void Set(ZendaTro.TeamData team)
		{
			Name.text = team.name;
			Record.text = team.record.ToString();
		}
		/// <summary>
		/// Takes the record separately, so a caller can show a record other than the one stored on
		/// the team.
		/// </summary>
		public void Set(ZendaTro.MatchInputData.Team team, ZendaTro.SeasonRecord record)
		{
			Name.text = team.name;
			Record.text = record.ToString();
		}
		public void Clear()
		{
			Name.text = string.Empty;
			Record.text = string.Empty;
		}
	}
	[SerializeField]
	private TeamData _playerTeamData;
	[SerializeField]
	private TeamData _opponentTeamData;
	[SerializeField]
	private TeamRatingWidgetBehaviour _playerTeamRank;
	[SerializeField]
	private TeamRatingWidgetBehaviour _opponentTeamRank;
	[SerializeField]
	private LogoShield[] _logos;

	/// <summary>
	/// Counts behind the loading bar. OnSetup sets both to the combined lineup size of the two
	/// teams, and the character-loading callback lowers the pending count.
	/// </summary>
	private int _pendingPlayerLoadCount = 0;
	private int _totalPlayerLoadCount= 0;
	/// <summary>
	/// Stored by OnSetup for OnMatchFlowButtonClick, which runs later from the coroutine.
	/// </summary>
	private MatchFlowUtil.Version _cardSelectVersion;
	private string _opponentDifficulty;
	private ZendaTro.GameStateData _opponentData;

	/// <summary>
	/// Empties the labels so nothing stale shows before OnSetup fills them.
	/// </summary>
	private void Start()
	{
		_playerTeamData.Clear();
		_opponentTeamData.Clear();
		_loadingMessage.text = String.Empty;
	}

	/// <summary>
	/// Drives the loading bar, then moves on to the match flow. The fill is the mean of the pending
	/// fraction and the remaining-time fraction, so it falls from 1 toward 0: halfway through the
	/// two seconds with half the players pending, it is (0.5 + 0.5) / 2 = 0.5. The do-while runs at
	/// least once and keeps going past two seconds while any player is still pending.
	/// </summary>
	IEnumerator BeginLoadingVisualization()
	{
		float t = LOADING_DURATION;
		do
		{
			float loadAmount = (float) _pendingPlayerLoadCount / (float) _totalPlayerLoadCount;
			float timeAmount = t / LOADING_DURATION;
			_loadingImage.fillAmount = (loadAmount + timeAmount) / 2f;

			yield return new WaitForSeconds(LOADING_INTERVAL);
			t -= LOADING_INTERVAL;
		} while (t > 0 || _pendingPlayerLoadCount > 0);

		// Deactivates every loaded screen whose scene is not in matchFlowScenes.
		var scenes = ScreenManager.Instance.GetScenes();
		foreach (var tran in scenes)
		{
			if (!matchFlowScenes.Contains(tran.Key))
			{
				tran.Value.Screen.gameObject.SetActive(false);
			}
		}

		// If the front-end audio object exists, it is destroyed and the interactivity audio scene
		// is loaded additively. The coroutine then waits each frame until that load finishes
		// before opening the next screen.
		GameObject audiofe = GameObject.Find("Audio_FE");
		if (audiofe)
		{
			AsyncOperation loadaudio = null;
			GameObject.DestroyImmediate(audiofe);
			loadaudio = Application.LoadLevelAdditiveAsync("Audio_Interactivity");

			while (!loadaudio.isDone)
			{
				yield return null;
			}
		}

		OnMatchFlowButtonClick();
	}

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		// Throws InvalidCastException if the model is not a SetupParams.
		var setupParams = (SetupParams) model;
		_cardSelectVersion = setupParams.Version;
		_opponentDifficulty = setupParams.OpponentDifficulty;

		var behaviour = MatchFlowBehaviour.Instance;
		// Called before GetTeam below, which reads the teams back from the same behaviour.
		behaviour.SetupMatchTeams(setupParams.OpponentData);
		behaviour.SetMatchCupData(setupParams.CupData);

		foreach (var logo in _logos)
		{
			logo.UpdateCurrentColorSet();
		}

		var playerProxy = behaviour.GetTeam(ZendaTro.TeamType.User);
		var opponentProxy = behaviour.GetTeam(ZendaTro.TeamType.Opponent);
		_playerTeamData.Set(playerProxy);
		_opponentTeamData.Set(opponentProxy);

		// Until the PostMatch_B tutorial step is complete, the team names are replaced with fixed
		// labels.
		if (!TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B"))
		{
			_playerTeamData.Name.text = "FIRST TEAM";
			_opponentTeamData.Name.text = "RESERVES";
		}

		string cupOpponentId = string.Empty;
		if (setupParams.CupData != null)
		{
			//hide unused UI elements. Setup appropriately.
			_playerTeamData.Record.text = setupParams.CupData.UserRecord.ToString();
			cupOpponentId = setupParams.CupData.OpponentTeamId;

			_playerTeamRank.gameObject.SetActive(true);
			// Both TeamType keys must be present in TeamRanks, because the dictionary indexer
			// throws otherwise.
			_playerTeamRank.SetRank(setupParams.CupData.TeamRanks[ZendaTro.TeamType.User]);

			_opponentTeamRank.gameObject.SetActive(true);
			_opponentTeamRank.SetRank(setupParams.CupData.TeamRanks[ZendaTro.TeamType.Opponent]);
		}
		else
		{

			//simulate non-cup mode

			_playerTeamRank.gameObject.SetActive(false);
			_opponentTeamRank.gameObject.SetActive(false);
		}

		string tournId = string.Empty;
		if (setupParams.TournData != null)
		{
			tournId = setupParams.TournData.id;
		}
		
		
		// The text first holds the localization key, which is then replaced by its translation
		// from the "Pre Match" table.
		_loadingMessage.text = "Loading_Message";
		_loadingMessage.text = ZendaTro.LocalizationHelper.Localize(_loadingMessage.text, "Pre Match");

		// For example, two lineups of 11 players set both counts to 22.
		_totalPlayerLoadCount = playerProxy.userTeam.lineup.players.Count + opponentProxy.userTeam.lineup.players.Count;
		_pendingPlayerLoadCount = _totalPlayerLoadCount;

		// Initial transform on stored game data to create the input data for the match.
		var gameStateManager = GameStateManager.Instance;
		var createInputParams = new ZendaTro.TransformApi.CreateMatchInputParams();
		createInputParams.gameType = setupParams.GameType;
		createInputParams.matchID = string.Empty;
		createInputParams.teams = new ZendaTro.TeamTypesDict<ZendaTro.MatchInputData.Team>();
		createInputParams.teams[ZendaTro.TeamType.User] = new ZendaTro.MatchInputData.Team
															{
																id = playerProxy.id,
																name = playerProxy.userTeam.name,
																record = playerProxy.userTeam.record
															};
		createInputParams.teams[ZendaTro.TeamType.Opponent] = new ZendaTro.MatchInputData.Team
																{
																	id = opponentProxy.id,
																	name = opponentProxy.userTeam.name,
																	record = opponentProxy.userTeam.record,
																	cupModeId = cupOpponentId
																};
		createInputParams.difficulty = setupParams.OpponentDifficulty;
		createInputParams.tournamentId = tournId;
		createInputParams.StartTime = new ZendaTro.SportsTimeTicks(ZendaTro.ServerTime.UtcNow);
		
		// Cached match results are cleared before the new match input is created.
		MatchResultsFileCache.Clear();
		
		bool transformResult = false;
		// An InvalidTransformationException is handled the same way as a false result, so both
		// paths reach the error dialog.
		try
		{
			transformResult = 
				gameStateManager.DoTransformWithResult<bool, ZendaTro.TransformApi.CreateMatchInputParams>(
					ZendaTro.TransformApi.CreateMatchInput, createInputParams);
		}
		catch (ZendaTro.InvalidTransformationException)
		{
			transformResult = false;
		}
		Debug.Assert(transformResult, "Failed to do Create Match Input Transform!");
		if(transformResult)
		{
			// The games count, the analytics and the loading coroutine start only after the match
			// input has been created.
			GameStateManager.Instance.DoTransform(ZendaTro.TransformApi.IncrementGamesCount);

			behaviour.SendMatchFlowMatchStartAnalytics();
			CoroutineManager.StartCoroutine(BeginLoadingVisualization());
		}
		else
		{
			//fail. direct them to splash screen
			var messageBoxConfig = new dortelor.tech.ui.MessageBoxConfig(
				                       ZendaTro.LocalizationHelper.Localize("ERROR_CREATING_MATCH_TITLE", "Error Messages"),
				                       ZendaTro.LocalizationHelper.Localize("ERROR_CREATING_MATCH_MESSAGE", "Error Messages"),
				                       dortelor.tech.ui.MessageBoxConfig.ButtonConfig.Accept,
				delegate(dortelor.tech.ui.MessageBoxConfig.Button button)
								   {
					                   // Accepting the dialog returns the player to the splash
					                   // screen.
					                   ScreenManager.Instance.ShowScreen(Scenes.Splash, 
				                                                         DEFAULT_TRANSITION_IN,
				                                                         DEFAULT_TRANSITION_OUT,
				                                                         null, true, false, PreviousScreenBehaviour.Add);
									   return;
								   }
			                   );
			var messageBox = new dortelor.tech.ui.ShowMessageBoxEvent(messageBoxConfig);
			EventManager.Raise(messageBox);
		}
	}

	public void OnMatchFlowButtonClick()
	{
		Debug.Assert(ScreenManager.Initialized, "Screen Manager not initialized!");

		UIScreen_MatchFlowCardSelect.InitParams initP = new UIScreen_MatchFlowCardSelect.InitParams();
		initP.Version = _cardSelectVersion;
		// Visuals are requested only for the Regular version.
		initP.CreateVisuals = _cardSelectVersion == MatchFlowUtil.Version.Regular;
		initP.Difficulty = _opponentDifficulty;

		// Skip goes straight to the match flow screen, and Regular opens card select first. Any
		// other version opens no screen, though the pause event below is still raised.
		if (_cardSelectVersion == MatchFlowUtil.Version.Skip)
		{
			ScreenManager.Instance.ShowScreen<UIScreen_MatchFlow>(
				DEFAULT_TRANSITION_IN,
				DEFAULT_TRANSITION_OUT,
				delegate(UIScreen_MatchFlow matchflowScreen)
				{
					matchflowScreen.Setup(initP);
				},
				false, false, PreviousScreenBehaviour.Add);
		}
		else if (_cardSelectVersion == MatchFlowUtil.Version.Regular)
		{
			ScreenManager.Instance.ShowScreen<UIScreen_MatchFlowCardSelect>(
				DEFAULT_TRANSITION_IN,
				DEFAULT_TRANSITION_OUT,
				delegate(UIScreen_MatchFlowCardSelect matchflowCardSelectScreen)
				{
					matchflowCardSelectScreen.Setup(initP);
				},
				true, false, PreviousScreenBehaviour.Add
			);

		}
		

		// Raised after the next screen is requested, on every path through this method.
		EventManager.Raise(new PauseCharacterModelDownloadsEvent());
	}

	private void startLoadingCharacters()
	{
		// Load the character models for the opponent team.
		var behaviour = MatchFlowBehaviour.Instance;
		var opponentProxy = behaviour.GetTeam(ZendaTro.TeamType.Opponent);
		// Only the opponent team is passed in. Each time the callback runs, it lowers the pending
		// count that BeginLoadingVisualization waits on.
		CoroutineManager.StartCoroutine(behaviour.LoadCharacters(opponentProxy, delegate
		{
			_pendingPlayerLoadCount--;
		}));
	}

	public override void OnSceneBecameVisible()
	{
		AudioController.StopMusic();
		AudioController.Play("PreSimStart");
		// Invoke finds the method by its name string, so renaming startLoadingCharacters breaks
		// this call, which runs after a one-second delay.
		Invoke("startLoadingCharacters",1f);
		ScreenManager.Instance.HideOverlay<UIOverlay_Background>(DEFAULT_TRANSITION_OUT, null);
	}

	/// <summary>
	/// Starts the crowd ambience and refreshes the logo shields once this screen's outgoing
	/// transition ends.
	/// </summary>
	public override void OnTransitionOutComplete()
	{
		AudioController.Play("Crowd_Ambiance_Sim");
		LogoShield.UpdateShields();
	}
}
