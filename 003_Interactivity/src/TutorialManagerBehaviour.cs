/*
 * Runs JSON-scripted tutorials and keeps each user's tutorial progress in a JSON file. When the
 * sky-initialize event fires, the code reads that progress file, loads screentutorials.json from
 * streaming assets and raises an OnCode event. From then on, screen transitions and TutorialEvents
 * start the tutorials whose triggers match. Each tutorial runs as a coroutine in three phases
 * (OnStart, a looped Script, OnComplete). Every step's "Call" list names a coroutine method on
 * this behaviour, which is started by name with the script state and that call's JSON arguments.
 * The static fields are shared by the static API and the coroutines, so most calls need Awake and
 * the sky-initialize event to have run first.
 */
using dalnevex.soccer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dortelor.tech;
using dortelor.tech.ObjectTracker;
using dortelor.tech.ui;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using Analytics = dalnevex.soccer.Analytics;

public class TutorialManagerBehaviour : MonoBehaviour
{
	private const float DEFAULT_BUTTON_WAIT_TIME = 0.5f;
	private const float DEFAULT_EXIT_WAIT_TIME = 1.0f;
	private static readonly string DEFAULT_SMOKE_TEST_COMMENT = "N/A";

	/// <summary>
	/// Raised by TriggerEvent for every TutorialEvent with its type and data. WaitForEvent and
	/// WaitForEvents subscribe only while they wait and unsubscribe when they finish.
	/// </summary>
	public event Action< TutorialEventType, string > OnTriggerEventFn;
	#region TutorialCallBackCoroutines
	/// <summary>
	/// Builds a starter-pack reward from the user's lineup players and shows it on the general
	/// rewards screen. The coroutine then blocks until that screen's NextScreen callback clears the
	/// waiting flag and opens the customize screen.
	/// </summary>
	private IEnumerator ShowStarterPack( TutorialScriptParams p )
	{
		ZendaTro.GeneralReward rewardCards = new ZendaTro.GeneralReward();
		ZendaTro.GameStateProxy user = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
		rewardCards.BundleType = user.tuning.prices.RewardBundleTypes[ZendaTro.GeneralRewardBundleType.StarterPack.ToString()];

		// Copies the players that the user proxy returns for the current lineup into a new list,
		// so the reward holds its own list.
		rewardCards.PlayerCards = new List<PlayerData>(user.players[user.userTeam.lineup.players] );

		string title = LocalizationManager.GetTermTranslation("FE Tutorials/TUT_REWARD_NEW_TEAM_PACK");
		rewardCards.Title = title;
		ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>("Default_In", "Default_Out", (screen) =>
		{
			UIScreen_GeneralRewards.SetupParams screenParams = new UIScreen_GeneralRewards.SetupParams();
			screenParams.NextScreen = () =>

			{
				p.scriptState.waiting = false;
				ScreenManager.Instance.ShowScreen<UIScreen_Customize>("Default_In", "Default_Out");
			};
			screenParams.Rewards.Add(rewardCards);
			screen.Setup(screenParams);
		});

		// The flag is only cleared from the NextScreen callback, which runs when the player leaves
		// the rewards screen. Until then, the loop below keeps the calling step blocked one frame
		// at a time.
		p.scriptState.waiting = true;
		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}
	#endregion  TransitionCoroutines
	#region TransitionCoroutines

	/// <summary>
	/// Appended to Application.persistentDataPath. The progress file is therefore
	/// persistentDataPath + "/" + userStateFilename.
	/// </summary>
	static string userStatePath = "/";

	/// <summary>
	/// Because fileWithPath is cleared at the start, the full path is rebuilt on every call. The
	/// directory is also created if it is missing, so WriteTutorialData can write straight after
	/// this.
	/// </summary>
	private static void InitFile()
	{
		fileWithPath = null;
		if (string.IsNullOrEmpty(fileWithPath))
		{
			string path = Application.persistentDataPath + userStatePath;
			fileWithPath = path + userStateFilename;

			if (!Directory.Exists( path ))
			{
				Directory.CreateDirectory( path );
			}
		}
	}

	static string userStateFilename = "UserTutorialState.json";
	static string fileWithPath;

	/// <summary>
	/// Returns the saved progress when the file exists. Otherwise it returns fresh state at the
	/// current tutorial version, with the first constructor argument taken from
	/// Application.isEditor (the same slot that Skip sets to true and Reset sets to false).
	/// </summary>
	private UserTutorialLocalState ReadUserTutorialStateFromFile()
	{
		if (File.Exists(fileWithPath))
		{
			string data = File.ReadAllText( fileWithPath );
			return Newtonsoft.Json.JsonConvert.DeserializeObject<UserTutorialLocalState>( data );
		}
		return new UserTutorialLocalState( Application.isEditor, UserTutorialLocalState.CURRENT_TUTORIAL_VERSION );
	}

	/// <summary>
	/// Replaces all progress with state built from (true, 0) and saves it at once.
	/// IsTutorialComplete reads Skip as complete for every tutorial, and ExecuteStep stops running
	/// steps once Skip is set.
	/// </summary>
	public static void Skip()
	{
		InitFile();
		userState = new UserTutorialLocalState( true, 0 );
		WriteTutorialData();
	}

	/// <summary>
	/// Cancels every running tutorial first, then reparses the tutorial definitions. They are only
	/// replaced when an instance exists, and SequenceKey is overridden only by a non-empty key, so
	/// an empty key keeps the key from the JSON.
	/// </summary>
	public static void LoadScript( string sequenceTutorialKey )
	{
		CancelTutorial();
		string screentutorialsJson;

		screentutorialsJson = FileUtil.LoadStreamingAssetsText("bbsoccer/screentutorials.json");

		if (_instance != null)
		{
			screenTutorials = Newtonsoft.Json.JsonConvert.DeserializeObject<ScreenTutorials>(screentutorialsJson);
			if (!string.IsNullOrEmpty(sequenceTutorialKey))
			{
				screenTutorials.SequenceKey = sequenceTutorialKey;
			}
		}
	}

	/// <summary>
	/// Replaces progress with state built from false and the current tutorial version, and saves
	/// it. The skip argument is not read.
	/// </summary>
	public static void Reset( bool skip = true )
	{
		InitFile();
		userState = new UserTutorialLocalState( false, UserTutorialLocalState.CURRENT_TUTORIAL_VERSION );
		WriteTutorialData();
	}

	/// <summary>
	/// Returns false before the progress has been loaded, and also after a reboot has cleared it.
	/// </summary>
	public static bool AllowNotifications()
	{
		if (userState != null)
		{
			return userState.UserAllowNotification;
		}
		return false;
	}

	/// <summary>
	/// Serializes the whole userState and overwrites the progress file. InitFile must have set
	/// fileWithPath before this runs.
	/// </summary>
	static void WriteTutorialData()
	{
		var jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject( userState );
		File.WriteAllText( fileWithPath, jsonstr );
	}

	/// <summary>
	/// Reports true while no progress is loaded, and true for every tutorial when Skip is set. Only
	/// in other cases does it ask userState.
	/// </summary>
	public static bool IsTutorialComplete( string tutorial )
	{
		return userState == null || userState.Skip ? true : userState.IsTutorialComplete( tutorial );
	}

	/// <summary>
	/// Saves only when an instance exists, progress is loaded and userState.CompleteTutorial
	/// reports true. The write is handed to Loom.RunAsync rather than done inline.
	/// </summary>
	public static void CompleteTutorial( string tutorial )
	{
		if (userState != null && _instance != null && userState.CompleteTutorial( tutorial, screenTutorials ))
		{
			Loom.RunAsync( () =>
			{
				WriteTutorialData();
			} );
		}
	}
	#endregion Coroutines

	/// <summary>
	/// Registers the event handlers that drive the tutorial flow. The object needs a child named
	/// "TutorialCamera" with a Camera and a BackButtonListener on itself, or the lookups here fail.
	/// </summary>
	private void Awake()
	{
		_instance = this;

		EventManager.AddListener< RebootEvent >(OnReboot       );
		EventManager.AddListener< SkyInitializeCompleteEvent >(OnSkyInitializeCompleteEvent);
		EventManager.AddListener< TutorialCompleteEvent >(OnTutorialComplete);
		EventManager.AddListener< BootCompleteEvent >(OnBootCompleteEvent    );
		EventManager.AddListener< TutorialEvent >(TriggerEvent );
		EventManager.AddListener< ScreenEvent.TransitionInComplete >(OnScreenTransitionInComplete );
		EventManager.AddListener< ScreenEvent.TransitionOutComplete >(OnScreenTransitionOutComplete);
		EventManager.AddListener< ScreenEvent.TransitionInStart >(OnScreenTransitionInStart       );

		InteractiveTutorialCamera = transform.FindChild( "TutorialCamera" ).GetComponent<Camera>();

		BackButtonListener currentListener = GetComponent<BackButtonListener>();
		// Lets the back button act as a click on the active interactive dialog's button. See
		// OnBackButtonPressed.
		currentListener.OnPressCallback = OnBackButtonPressed;
	}

	/// <summary>
	/// Parsed from screentutorials.json by LoadScript. Holds the tutorial definitions, the dialogs,
	/// the Sequence order and the SequenceKey.
	/// </summary>
	public static ScreenTutorials screenTutorials;
	/// <summary>
	/// Progress loaded from disk. It is null until the sky-initialize event and again after a
	/// reboot, so the static queries fall back to their defaults.
	/// </summary>
	static UserTutorialLocalState userState;

	private int _tickCount;
	private string _nextScreenOverride;
	/// <summary>
	/// Maps a screen-transition trigger to a combined delegate that receives the screen id.
	/// WaitForScreenEvent adds entries to it and OnScreenTransition invokes them.
	/// </summary>
	public  Dictionary< TutorialTrigger, Action< Scenes > > _triggerEventCallbacks = new Dictionary<TutorialTrigger, Action<Scenes>>();
	private string _currentSmokeTestComment = DEFAULT_SMOKE_TEST_COMMENT;
	/// <summary>
	/// Tutorials whose _RunScript coroutine is in progress. OnScreenTransition reads it to avoid
	/// starting the current sequence tutorial twice, and the transition handlers keep each script's
	/// allScenes current.
	/// </summary>
	private List< TutorialScript > _runningScripts = new List< TutorialScript >();

	public static Camera InteractiveTutorialCamera;

	/// <summary>
	/// The interactive dialog shown by ShowInteractiveTutorialDialog. It is cleared when that
	/// dialog's out animation finishes.
	/// </summary>
	private static UI_Interactive_Tutorial_Dialog _active_Tutorial;

	/// <summary>
	/// Returns true, meaning the press was consumed, only when an interactive dialog with a button
	/// is open. In that case it runs the same click path as tapping the button.
	/// </summary>
	private bool OnBackButtonPressed()
	{
		if (_active_Tutorial != null && _active_Tutorial.button != null)
		{
			_active_Tutorial.button.onClick.Invoke();
			return true;
		}
			
		return false;
	}

	private void OnBootCompleteEvent( BootCompleteEvent e, System.Object target )
	{
	}

	/// <summary>
	/// Turns a TutorialCompleteEvent into an OnCode TutorialEvent with data "OnTutorialComplete",
	/// so scripts and trigger tutorials can react to it through TriggerEvent.
	/// </summary>
	private void OnTutorialComplete( TutorialCompleteEvent e, System.Object target )
	{
		TutorialEvent evt = new TutorialEvent();
		evt.Event = new TutorialEventData();
		evt.Event.EventType = TutorialEventType.OnCode;
		evt.Event.EventData = "OnTutorialComplete";
		EventManager.Raise( evt );
	}

	/// <summary>
	/// Loads progress and tutorial definitions in this order before announcing
	/// "OnSkyInitializeComplete". LoadScript begins with CancelTutorial, which stops every
	/// coroutine on this behaviour, so the event is raised only after that.
	/// </summary>
	private void OnSkyInitializeCompleteEvent( SkyInitializeCompleteEvent e, System.Object target )
	{
		_instance = this;

		InitFile();

		userState = ReadUserTutorialStateFromFile();

		// Progress saved by an older tutorial version is replaced by skipped state rather than
		// reused.
		if (userState.Version < UserTutorialLocalState.CURRENT_TUTORIAL_VERSION)
		{
			Skip();
		}

		LoadScript( Manager<GameStateManager>.Instance.tuning.welcomeflow.SequenceTutorialKey );

		TutorialEvent evt = new TutorialEvent();
		evt.Event = new TutorialEventData();
		evt.Event.EventType = TutorialEventType.OnCode;
		evt.Event.EventData = "OnSkyInitializeComplete";
		EventManager.Raise( evt );
	}

	/// <summary>
	/// Stops all tutorial coroutines and drops the progress. Until the next sky-initialize event,
	/// IsTutorialComplete returns true and AllowNotifications returns false.
	/// </summary>
	private void OnReboot( RebootEvent e, System.Object target )
	{
		if (_instance)
		{
			_instance.StopAllCoroutines();
			_instance._runningScripts.Clear();
			userState = null;
		}
	}

	/// <summary>
	/// A set of awaited events for WaitForEvents, keyed by the event's string form. Add uses
	/// Dictionary.Add, so adding two events with the same string throws.
	/// </summary>
	private class TutorialEvents
	{
		public Dictionary< string, TutorialEventDataWrapper > eventMap = new Dictionary<string, TutorialEventDataWrapper>();

		public void Add( TutorialEventDataWrapper wrapper )
		{
			eventMap.Add( wrapper.evt.ToString(), wrapper );
		}

		public void Remove( List< string > toRemove )
		{
			toRemove.ForEach( ( s ) =>
			{
				eventMap.Remove( s );
			} );
		}
	}

	/// <summary>
	/// One awaited event. breakOnEvent ends the whole wait when this event matches, and callback
	/// runs on that match.
	/// </summary>
	private struct TutorialEventDataWrapper
	{
		public TutorialEventData evt;
		public bool breakOnEvent;
		public Action callback;
	}

	/// <summary>
	/// The single argument passed to every script-callable coroutine. It carries the running
	/// script's state and the JSON object given for that call.
	/// </summary>
	private struct TutorialScriptParams
	{
		public TutorialScript scriptState;
		public JObject scriptCallParams;
	}

	/// <summary>
	/// Shape of the TakeSample arguments. A script's call object is deserialized straight into this
	/// type.
	/// </summary>
	private class TutorialSample
	{
		public string name = string.Empty;
		public bool compare = true;
		public ObjectTrackerSampleParams SampleParams = new ObjectTrackerSampleParams();
	}

	private static ScreenTutorials GetScreenTutorialsData()
	{
		return screenTutorials;
	}

	/// <summary>
	/// Blocks until either a matching event marked breakOnEvent arrives or every listed event has
	/// arrived. For example, with A (no break) and B (break), A alone leaves one entry and the wait
	/// continues, while B then ends it.
	/// </summary>
	private IEnumerator WaitForEvents( TutorialEvents events )
	{
		bool waiting = true;
		var handler = new Action<TutorialEventType, string>( ( type, data ) =>
		{

			var removeEvents = new List<string>();
			// Matches are collected first and removed after the loop, because the dictionary
			// cannot be changed while it is being enumerated.
			foreach (KeyValuePair< string, TutorialEventDataWrapper > kvp in events.eventMap)
			{
				var wrapper = kvp.Value;
				TutorialEventData eventType = wrapper.evt;
				if (eventType.EventType == type && eventType.EventData == data)
				{
					removeEvents.Add( kvp.Key );
					if (wrapper.callback != null)
					{
						wrapper.callback();
					}
					if (wrapper.breakOnEvent)
					{
						waiting = false;
					}
				}
			}

			events.Remove( removeEvents );

			if (events.eventMap.Count == 0)
			{
				waiting = false;
			}
		} );

		OnTriggerEventFn += handler;

		while (waiting)
		{
			yield return null;
		}

		OnTriggerEventFn -= handler;
	}

	/// <summary>
	/// Resets progress unless the user has skipped tutorials, in which case the skipped state is
	/// kept.
	/// </summary>
	private IEnumerator ResetTutorialScript( TutorialScriptParams p )
	{
		if (!userState.Skip)
		{
			Reset();
		}
		yield break;
	}

	/// <summary>
	/// Lets code outside the scripts mark everything complete. It needs a live instance, and it
	/// passes empty params because MarkAllTutorialsComplete does not read them.
	/// </summary>
	public static Coroutine StaticMarkAllTutorialsComplete()
	{
		return _instance.StartCoroutine( _instance.MarkAllTutorialsComplete( new TutorialScriptParams() ) );
	}

	/// <summary>
	/// Skips all tutorials, saving the change at once, then returns to the Splash screen.
	/// </summary>
	private IEnumerator MarkAllTutorialsComplete( TutorialScriptParams p )
	{
		Skip();

		ScreenManager.Instance.ShowScreen( "Splash".ToEnum<Scenes>(), "Default_In", "Default_Out" );

		yield break;
	}

	/// <summary>
	/// Marks every tutorial in the sequence complete without saving after each one, then saves once
	/// through Loom.RunAsync.
	/// </summary>
	private IEnumerator MarkSequenceTutorialsComplete( TutorialScriptParams p )
	{
		ScreenTutorials tutorialData = GetScreenTutorialsData();

		foreach (var tutorialName in tutorialData.Sequence)
		{
			DoMarkTutorialComplete( tutorialName, bSave: false );
		}

		Loom.RunAsync( () =>
		{

			WriteTutorialData();
		} );

		yield break;
	}

	/// <summary>
	/// Moves progress to the entry after this script's tutorial in Sequence. With Sequence [A,B,C]
	/// and current B: index 1 becomes 2, which is below 3, so C becomes current. For C, 3 is not
	/// below 3 and nothing changes. A name that is not in the list gives -1, which becomes 0, so A
	/// becomes current.
	/// </summary>
	private IEnumerator StartNextSequence( TutorialScriptParams p )
	{
		ScreenTutorials tutorialData = GetScreenTutorialsData();

		int currentIndex = tutorialData.Sequence.IndexOf( p.scriptState.screenTutorial.Name );
		int nextIndex    = tutorialData.Sequence.Count;
		if (nextIndex > ++currentIndex)
		{
			ScreenTutorial nextScreenTutorial = tutorialData.Tutorials[tutorialData.Sequence[currentIndex]];
			userState.SetCurrentToNextTutorial( tutorialData, tutorialData.Sequence[currentIndex] );
		}

		yield break;
	}

	/// <summary>
	/// Marks the running tutorial done when it auto-completes, then starts whatever tutorial
	/// userState now reports as current, on that tutorial's ShowScreen.
	/// </summary>
	private IEnumerator StartNextTutorial( TutorialScriptParams p )
	{
		if (p.scriptState.screenTutorial.AutoMarkComplete)
		{
			DoMarkTutorialComplete( p.scriptState.screenTutorial.Name );
		}

		ScreenTutorial nextScreenTutorial = GetScreenTutorial();

		if (nextScreenTutorial != null)
		{
			Log("StartNextTutorial " + nextScreenTutorial.ShowScreen );
			var script = new TutorialScript( nextScreenTutorial.ShowScreen.ToEnum<Scenes>(), nextScreenTutorial );
			_instance.RunScript( script );
		}
		yield break;
	}

	/// <summary>
	/// Shows the screen named in "Screen" and passes "ScreenParams" to that screen's TutorialSetup
	/// once it is created.
	/// </summary>
	private IEnumerator TransitionToScreen( TutorialScriptParams p )
	{
		var screen = p.scriptCallParams.get( "Screen" ).Value<string>();
		ScreenManager.Instance.ShowScreen( screen.ToEnum<Scenes>(), "Default_In", "Default_Out", uiScreen =>
		{
			var screenParams = (JObject)p.scriptCallParams.get( "ScreenParams" );
			uiScreen.TutorialSetup( screenParams );
		} );

		yield break;
	}

	/// <summary>
	/// Starts hiding the named screen without waiting for it, so the next step can run during the
	/// transition.
	/// </summary>
	private IEnumerator HideOverlay( TutorialScriptParams p )
	{
		var screen = p.scriptCallParams.get( "Screen" ).Value<string>().ToEnum<Scenes>();
		StartCoroutine( ScreenManager.Instance.HideScreen( screen, "Default_Out" ) );

		yield break;
	}

	/// <summary>
	/// Scales the opponent team's skills by 0.1.
	/// </summary>
	private IEnumerator ReduceSkillsForTutorialTeam( TutorialScriptParams p )
	{
		TeamInfo.ScaleTeamSkills(Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.Opponent),0.1);
		yield break;
	}

	/// <summary>
	/// Hides the current screen and waits for its completion callback. It then shows the
	/// matchmaking overlay with a "Beginner" LocalMatchmaker. When that overlay closes, it opens
	/// pre-match flow against the first match found. The step stays blocked until pre-match flow
	/// has been set up.
	/// </summary>
	private IEnumerator FindOpponentToVersus( TutorialScriptParams p )
	{
		string matchFlowModeStr = p.scriptCallParams.get( "MatchFlowMode", MatchFlowUtil.Version.Regular.ToString() );
		MatchFlowUtil.Version matchFlowMode = matchFlowModeStr.ToEnum<MatchFlowUtil.Version>();

		p.scriptState.waiting = true;

		yield return StartCoroutine( ScreenManager.Instance.HideScreen( ScreenManager.Instance.CurrentScreen, "Default_Out", () => {
			p.scriptState.waiting = false;
		} ) );
		while (p.scriptState.waiting)
		{
			yield return null;
		}
		UIBackgroundCameraManagerBehaviour.Instance.UpdateVisibility( true );

		p.scriptState.waiting = true;
		ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>( "Default_In", "Default_Out", findOpponentsScreen =>
		{
			var difficulty = "Beginner";
			var setupParams = new UIOverlay_FindOpponents.SetupParams( new LocalMatchmaker( difficulty ) );
			setupParams.CloseCallback = ( matchmaker ) =>
			{
				ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>( "Default_In", "Default_Out", preMatchflowScreen =>
				{
					UIScreen_PreMatchFlow.SetupParams    matchFlowParams   = new UIScreen_PreMatchFlow.SetupParams();
					matchFlowParams.OpponentDifficulty = difficulty;
					matchFlowParams.OpponentData       = matchmaker.GetMatches()[0];
					matchFlowParams.GameType           = GameType.INITIAL_TUTORIAL_GAME;
					matchFlowParams.Version            = matchFlowMode;
					preMatchflowScreen.Setup( matchFlowParams );
					p.scriptState.waiting = false;
				} );
			};
			findOpponentsScreen.Setup( setupParams );
		} );

		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Opens the ladder for "CupKey" only when that cup is already active. Otherwise the step does
	/// nothing.
	/// </summary>
	private IEnumerator ShowCupMode( TutorialScriptParams p )
	{
		var cupKey  = p.scriptCallParams.get<string>("CupKey", string.Empty);
		var skip    = p.scriptCallParams.get<bool>("SkipMyTeam", true);

		if (CupViewModel.Instance().GetIsCupActive(cupKey))
		{
			ScreenManager.Instance.ShowScreen<UIScreen_Ladder>("Default_In", "Default_Out", (screen) =>
			{
				var screenParams = new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>());
				screenParams.CupKey = cupKey;
				screenParams.SkipMyTeam = skip;
				screen.Setup(screenParams);
			});
		}

		yield break;
	}

	/// <summary>
	/// Starts the cup and opens its ladder whether or not StartCup reports success.
	/// </summary>
	private IEnumerator StartCupMode( TutorialScriptParams p )
	{
		var matchFlowModeStr = p.scriptCallParams.get<string>("MatchFlowMode", MatchFlowUtil.Version.Regular.ToString());
		var matchFlowMode = matchFlowModeStr.ToEnum<MatchFlowUtil.Version>();
		var cupKey = p.scriptCallParams.get<string>("CupKey", string.Empty);
		var skip = p.scriptCallParams.get<bool>("SkipMyTeam", true);

		bool started = CupViewModel.Instance().StartCup(cupKey);

		ScreenManager.Instance.ShowScreen<UIScreen_Ladder>("Default_In", "Default_Out", (screen) =>
		{
			var screenParams = new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>());
			screenParams.CupKey = cupKey;
			screenParams.SkipMyTeam = skip;
			screen.Setup(screenParams);
		});

		yield break;
	}

	/// <summary>
	/// Waits until no screen transition is running before dumping memory, so the dump does not
	/// catch a half-built screen.
	/// </summary>
	private IEnumerator SmokeTest_DoMemDump( TutorialScriptParams p )
	{
		while (ScreenManager.Instance.IsInTransition)
		{
			yield return null;
		}
		dortelor.tech.ObjectMemoryDump.MemoryDump.DumpMemory( "SplashMemdump" );

	}

	/// <summary>
	/// Automated path from the main screen to choosing an opponent: click Main's next button, wait
	/// for the quick-match opponent screen to finish transitioning in, then click the first
	/// opponent button.
	/// </summary>
	private IEnumerator SmokeTest_DoPreMatch( TutorialScriptParams p )
	{
		while (ScreenManager.Instance.IsInTransition)
		{
			yield return null;
		}

		DoActionOnTutorialObjects( p, ScreenManager.Instance.CurrentScreen, new JArray( "Main.Button_Next" ), ( tutObj ) =>
		{
			tutObj.DoFakeClick();
		} );

		yield return StartCoroutine( EventManager.WaitForEvent< ScreenEvent.TransitionInComplete >( null, ( e, target ) =>
		{   // To Pre-Match
			return e.id == Scenes.SelectOpponentQuickMatch;
		} ) );

		DoActionOnTutorialObjects( p, ScreenManager.Instance.CurrentScreen, new JArray( "SelectOpponentButton_1" ), ( tutObj ) =>
		{
			tutObj.DoFakeClick();
		} );
	}

	/// <summary>
	/// Plays a whole match by clicking the first valid card each time a card selection is
	/// requested, until the end-match event clears matchInProgress. The first lambda reports
	/// whether the match has already ended.
	/// </summary>
	private IEnumerator SmokeTest_DoPlayMatch( TutorialScriptParams p )
	{
		bool matchInProgress = true;
		var  onMatchEndEvent = new EventManager.EventDelegate< MatchFlowEvent.EndMatch >( ( e, target ) =>
		{
			matchInProgress    = false;
		} );

		EventManager.AddListener< MatchFlowEvent.EndMatch >( onMatchEndEvent );

		while (matchInProgress)
		{
			yield return StartCoroutine( EventManager.WaitForEvent< MatchFlowEvent.WaitForCardSelection >( () =>
			{
				return !matchInProgress;
			}, ( e, target ) =>
			{
				e.validCards[0].OnPointerClick( null );
				return true;
			} ) );
		}

		EventManager.RemoveListener< MatchFlowEvent.EndMatch >( onMatchEndEvent );
	}

	/// <summary>
	/// Automated post-match flow: press next, handle an optional general-rewards screen, then flip
	/// the first valid card each round until EndPostMatchFlow. Each flip waits for its animation
	/// and handles any rewards screen that follows.
	/// </summary>
	private IEnumerator SmokeTest_DoPostMatchFlow( TutorialScriptParams p )
	{
		Log( "SmokeTest_DoPostMatchFlow: Wait for PostMatchFlowScreen." );
		while (ScreenManager.Instance.IsInTransition)
		{
			yield return null;
		}

		Log( "SmokeTest_DoPostMatchFlow: DoActionOnTutorialObjects" );
		DoActionOnTutorialObjects( p, Scenes.PostMatchFlow, new JArray( "PostMatchFlow.NextButton" ), ( tutObj ) =>
		{
			tutObj.DoFakeClick();
		} );

		Log( "SmokeTest_DoPostMatchFlow: Wait for Next Screen (could be general rewards or card flip.)" );

		while (ScreenManager.Instance.IsInTransition)
		{
			yield return null;
		}

		if (ScreenManager.Instance.CurrentScreen == Scenes.GeneralRewards)
		{
			yield return StartCoroutine( EventManager.WaitForEvent< PostMatchFlowEvent.WaitForGeneralRewards >() );

			DoActionOnTutorialObjects( p, ScreenManager.Instance.CurrentScreen, new JArray( "GeneralRewards.NextButton" ), ( tutObj ) =>
			{
				tutObj.DoFakeClick();
			} );
		}

		bool cardFlipInProgress = true;
		var  onPostMatchFlowEndEvent = new EventManager.EventDelegate< PostMatchFlowEvent.EndPostMatchFlow >( ( e, target ) =>
		{
			cardFlipInProgress = false;
		} );

		EventManager.AddListener< PostMatchFlowEvent.EndPostMatchFlow >( onPostMatchFlowEndEvent );

		while (cardFlipInProgress)
		{

			yield return StartCoroutine( EventManager.WaitForEvent< PostMatchFlowEvent.WaitForCardSelection >( () =>
			{
				return !cardFlipInProgress;
			}, ( e, target ) =>
			{
				e.validCards[0].OnPointerClick( null );
				return true;
			} ) );

			// There is a period of time where the new ScreenManager.Instance.IsInTransition is false while the card
			//   is flipping.  We have to skip it and wait for the next control state to proceed so this craziness is necessary.

			// wait for the card to actually flip
			while (!ScreenManager.Instance.IsInTransition)
			{
				yield return null;
			}

			// wait for the card to unflip
			while (ScreenManager.Instance.IsInTransition)
			{
				yield return null;
			}

			if (ScreenManager.Instance.CurrentScreen == Scenes.GeneralRewards)
			{
				yield return StartCoroutine( EventManager.WaitForEvent< PostMatchFlowEvent.WaitForGeneralRewards >( () =>
				{
					return !cardFlipInProgress;
				}, ( e, target ) =>
				{
					DoActionOnTutorialObjects( p, ScreenManager.Instance.CurrentScreen, new JArray( "GeneralRewards.NextButton" ), ( tutObj ) =>
					{
						tutObj.DoFakeClick();
					} );
					return true;
				} ) );
			}
		}

		EventManager.RemoveListener< PostMatchFlowEvent.EndPostMatchFlow >( onPostMatchFlowEndEvent );
	}

	/// <summary>
	/// Shows the screen of the tutorial that userState reports as current, passing "SetupParams"
	/// (an empty object by default) to its TutorialSetup. Having no current tutorial is treated as
	/// an assertion failure.
	/// </summary>
	private IEnumerator TransitionToNextTutorialScreen( TutorialScriptParams p )
	{
		ScreenTutorials tutorialData = GetScreenTutorialsData();
		string          currentTutorialId = userState.GetCurrentTutorial( tutorialData );

		if (!string.IsNullOrEmpty( currentTutorialId ))
		{
			ScreenTutorial tutorial = tutorialData.Tutorials[currentTutorialId];
			ScreenManager.Instance.ShowScreen( tutorial.ShowScreen.ToEnum<Scenes>(), "Default_In", "Default_Out", uiScreen =>
			{
				var screenParams = p.scriptCallParams.get( "SetupParams", new JObject() );
				uiScreen.TutorialSetup( screenParams );
			} );
		}
		else
		{
			Debug.Assert( false, "TransitionToNextTutorialScreen invalid 'currentTutorialId'" );
		}

		yield break;
	}

	/// <summary>
	/// "Target" is "Scene/child/path", split at the first '/'. For example, "Home/Panel/Button"
	/// finds "Panel/Button" under the Home scene, while "Home" alone targets the scene root. The
	/// scene must be in allScenes or the dictionary lookup throws.
	/// </summary>
	private IEnumerator SetActive( TutorialScriptParams p )
	{
		var  active = p.scriptCallParams.get( "Active" ).Value<bool>();
		string target = p.scriptCallParams.get( "Target" ).Value<string>();
		var splitted = target.Split( new[] { '/' }, 2 );
		GameObject scene = p.scriptState.allScenes[splitted[0].ToEnum<Scenes>()];
		target = splitted.Length > 1 ? splitted[1] : string.Empty;
		Transform t = !string.IsNullOrEmpty( target ) ? scene.transform.Find( target ) : scene.transform;
		Debug.Assert( t, "SetActive - Could not find: " + scene.name + "/" + target );
		t.gameObject.SetActive( active );

		yield break;
	}

	/// <summary>
	/// Same "Scene/child/path" lookup as SetActive, then calls Unity SendMessage with "Message" on
	/// the found object and the raw "Payload" token as its argument.
	/// </summary>
	private IEnumerator SendMessage( TutorialScriptParams p )
	{
		var     message = p.scriptCallParams.get( "Message" ).Value<string>();
		string  target  = p.scriptCallParams.get( "Target" ).Value<string>();
		JToken  payload = p.scriptCallParams.get( "Payload" );
		var splitted = target.Split( new[] { '/' }, 2 );
		GameObject scene = p.scriptState.allScenes[(Scenes)Enum.Parse( typeof( Scenes ), splitted[0] )];
		target = splitted.Length > 1 ? splitted[1] : string.Empty;
		Transform  t = !string.IsNullOrEmpty( target ) ? scene.transform.Find( target ) : scene.transform;
		Debug.Assert( t, "SendMessage - Could not find: " + scene.name + "/" + target );
		t.gameObject.SendMessage( message, payload );

		yield break;
	}

	/// <summary>
	/// Looks the target up by GameObject.Find on the full "Target" path instead of through the
	/// script's scenes, and only sends when the object is found.
	/// </summary>
	private IEnumerator SendMessage2( TutorialScriptParams p )
	{
		var    message = p.scriptCallParams.get( "Message" ).Value<string>();
		string target  = p.scriptCallParams.get( "Target" ).Value<string>();
		JToken payload = p.scriptCallParams.get( "Payload" );
		GameObject targetGO = GameObject.Find( target );
		Debug.Assert( targetGO, "SendMessage - Could not find GameObject: " + target );

		if (targetGO)
		{
			targetGO.SendMessage( "OnClick", payload );
		}

		yield break;
	}

	/// <summary>
	/// Returns false and sends nothing when the object is null.
	/// </summary>
	bool SendMessageHelper( GameObject targetGO, string message, JToken payload )
	{
		var   success = targetGO != null;
		if (success)
		{
			targetGO.SendMessage( message, payload );
		}
		return success;
	}

	/// <summary>
	/// Returns null when the scene is not in the script's allScenes. Otherwise it returns every
	/// component of type T under that scene, inactive children included.
	/// </summary>
	private T[] GetSceneComponents< T >( TutorialScriptParams p, Scenes sceneName ) where T : Component
	{
		T[] targetTO = null;
		if (p.scriptState.allScenes.ContainsKey( sceneName ))
		{
			var targetScene = p.scriptState.allScenes[sceneName];
			Debug.Assert( targetScene != null );
			targetTO = targetScene.GetComponentsInChildren< T >( true );
		}
		else
		{
			Log( string.Format( "Can't find scene '{0}'!", sceneName ) );
		}

		return targetTO;
	}

	/// <summary>
	/// "Screen" defaults to the script's own screen. Objects are matched by comparing their UID
	/// with the GetHashCode of the "Target" string, so an object must store that hash of the same
	/// name. The first match wins.
	/// </summary>
	private TutorialObject FindTargetTutorialObject( TutorialScriptParams p, bool bAssert = true )
	{
		TutorialObject targetTO 	= null;
		Scenes         targetScene  = p.scriptCallParams.get( "Screen", p.scriptState.screenName.ToString() ).ToEnum<Scenes>();
		string         targetUID    = p.scriptCallParams.get( "Target" ).Value<string>();
		TutorialObject[]    objs         = GetSceneComponents< TutorialObject >( p, targetScene );
		if (objs != null)
		{
			var hashCode = targetUID.GetHashCode();
			for (int i = 0; i < objs.Length; ++i)
			{
				if (objs[i].UID == hashCode)
				{
					targetTO = objs[i];
					break;
				}
			}
		}

		if (bAssert)
		{
			Debug.Assert( targetTO, string.Format( "FindTargetTutorialObject - Could not find TutorialObject: '{0}' in scene '{1}'", targetUID, targetScene ) );
		}

		return targetTO;
	}

	/// <summary>
	/// Accepts "Targets" either as an array of names or as a single string, which is wrapped into a
	/// one-element array.
	/// </summary>
	private void DoActionOnTutorialObjects( TutorialScriptParams p, Action< TutorialObject > action )
	{
		Scenes targetScene  = p.scriptCallParams.get( "Screen", p.scriptState.screenName.ToString() ).ToEnum<Scenes>();
		var    targetToken  = p.scriptCallParams.get( "Targets" );
		var    targetsArray = targetToken as JArray;
		if (targetsArray == null)
		{
			targetsArray = new JArray( targetToken.Value<string>() );
		}
		DoActionOnTutorialObjects( p, targetScene, targetsArray, action );
	}

	/// <summary>
	/// Applies the action to every object whose UID matches each target's hash, so several objects
	/// sharing a name are all affected. A name with no match is only logged. If the scene is
	/// missing, nothing runs.
	/// </summary>
	private void DoActionOnTutorialObjects( TutorialScriptParams p, Scenes sceneName, JArray targets, Action< TutorialObject > action )
	{
		TutorialObject[] objs         = GetSceneComponents< TutorialObject >( p, sceneName );
		if (objs != null)
		{
			foreach (var target in targets)
			{
				Log( "DoActionOnTutorialObject'" + target.Value<string>() + "'" );
				var targetHashCode = target.Value<string>().GetHashCode();
				var to = Array.FindAll( objs, t => t.UID == targetHashCode );
				for (int idx = 0; idx < to.Length; ++idx)
				{
					action( to[idx] );
				}
			}
		}
	}

	private IEnumerator ClickObject( TutorialScriptParams p )
	{
		DoActionOnTutorialObjects( p, ( tutObj ) =>
		{
			tutObj.DoFakeClick();
		} );

		yield break;
	}

	private IEnumerator SetTextOnObjects( TutorialScriptParams p )
	{
		string text = p.scriptCallParams.get<string>("Message", string.Empty);
		DoActionOnTutorialObjects( p, ( tutObj ) =>
		{
			tutObj.SetText( text );
		} );

		yield break;
	}

	/// <summary>
	/// Blocks the script until the target TutorialObject reports a click, then removes the handler.
	/// When no target is found, the step ends at once.
	/// </summary>
	private IEnumerator WaitForClick( TutorialScriptParams p )
	{
		var tutorialObject = FindTargetTutorialObject( p );
		if (tutorialObject != null)
		{
			p.scriptState.waiting = true;
			Action< PointerEventData > handler = ( eventData ) =>
			{
				p.scriptState.waiting = false;
			};
			tutorialObject.onClickHandler += handler;

			while (p.scriptState.waiting)
			{
				yield return null;
			}

			tutorialObject.onClickHandler -= handler;
		}
	}

	/// <summary>
	/// Activates the targets through GameObjectStateTracker, so each earlier state is pushed onto
	/// the script's stack and RestoreGameObjects or CancelTutorial can undo it.
	/// </summary>
	private IEnumerator ActivateObjects( TutorialScriptParams p )
	{
		DoActionOnTutorialObjects( p, ( tutObj ) =>
		{
			GameObjectStateTracker.Create( p, tutObj.gameObject, true );
		} );
		yield break;
	}

	private IEnumerator DeactivateObjects( TutorialScriptParams p )
	{
		DoActionOnTutorialObjects( p, ( tutObj ) =>
		{
			GameObjectStateTracker.Create( p, tutObj.gameObject, false );
		} );
		yield break;
	}

	/// <summary>
	/// Sends "Message" with "Payload" to the GameObject of the TutorialObject found by "Target",
	/// waiting for the helper to finish.
	/// </summary>
	private IEnumerator SendMessageToTutorialObject( TutorialScriptParams p )
	{
		var     message = p.scriptCallParams.get( "Message" ).Value<string>();
		JToken  payload = p.scriptCallParams.get( "Payload" );

		yield return StartCoroutine( SendMessageToTutorialObjectHelper( p, message, payload ) );
	}

	IEnumerator SendMessageToTutorialObjectHelper( TutorialScriptParams p, string message, JToken payload )
	{
		// Records the step's "Comment" (default "N/A") so GetCurrentSmokeTestComment can report
		// which step is running.
		_currentSmokeTestComment = p.scriptCallParams.get( "Comment", DEFAULT_SMOKE_TEST_COMMENT );
		TutorialObject targetGO = FindTargetTutorialObject( p );
		SendMessageHelper( targetGO.gameObject, message, payload );
		yield break;
	}

	/// <summary>
	/// Script-callable logging. An empty or missing "Message" writes nothing.
	/// </summary>
	private IEnumerator Log( TutorialScriptParams p )
	{
		var message = p.scriptCallParams.get("Message", string.Empty);
		if (!string.IsNullOrEmpty(message))
		{
			Log(message);
		}

		yield break;
	}

	private IEnumerator SmokeTestLog( TutorialScriptParams p )
	{
		var message = p.scriptCallParams.get("Message", string.Empty);
		if (!string.IsNullOrEmpty(message))
		{
			Log(message);
			if (SmokeTestManager.IsEnabled)
			{
				Manager< SmokeTestManager >.Instance.Log( message );
			}
		}
		yield break;
	}

	private IEnumerator SmokeTestStart( TutorialScriptParams p )
	{
		if (SmokeTestManager.IsEnabled)
		{
			Manager< SmokeTestManager >.Instance.OnSmokeTestStart();
		}
		yield break;
	}

	private IEnumerator SmokeTestEnd( TutorialScriptParams p )
	{
		if (SmokeTestManager.IsEnabled)
		{
			Manager< SmokeTestManager >.Instance.OnSmokeTestEnd();
		}
		yield break;
	}

	/// <summary>
	/// Pushes the sample settings into ObjectTracker's static options before sampling. An unnamed
	/// sample takes the current screen's name. With compare on, CompareIndices needs at least two
	/// entries.
	/// </summary>
	private IEnumerator TakeSample( TutorialScriptParams p )
	{
		var sample = ((JToken)p.scriptCallParams).ToObject< TutorialSample >();

		if (string.IsNullOrEmpty( sample.name ))
		{
			sample.name = ScreenManager.Instance.CurrentScreen.ToString();
		}


		ObjectTracker.NumSamplesToStore = sample.SampleParams.NumSamplesToStore;
		ObjectTracker.ShowMemoryStats   = sample.SampleParams.ShowMemoryStats;
		ObjectTracker.TrackObjectDetails = sample.SampleParams.TrackObjectDetails;

		ObjectTracker.instance.TakeSample( "SmokeTest", sample.name, sample.SampleParams.ShowTopSampleItems );

		if (sample.compare)
		{

			ObjectTracker.instance.Compare( "SmokeTest", sample.name, sample.SampleParams.CompareIndices[0], sample.SampleParams.CompareIndices[1], sample.SampleParams.ShowTopCompareItems );
		}

		yield break;
	}

	private IEnumerator WaitForInputEnabled()
	{
		while (!ScreenManager.Instance.IsGlobalInputEnabled())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Both options are optional and run in order. For example, {"Time":1.5,"WaitForInput":true}
	/// waits 1.5 seconds and then until global input is enabled.
	/// </summary>
	private IEnumerator WaitForSeconds( TutorialScriptParams p )
	{
		var time = p.scriptCallParams.get( "Time" );
		if (time != null)
		{

			yield return new WaitForSeconds( time.Value< float >() );
		}

		var waitForInput = p.scriptCallParams.get( "WaitForInput" );
		if (waitForInput != null && waitForInput.Value< bool >())
		{
			yield return StartCoroutine( WaitForInputEnabled() );
		}
	}

	private IEnumerator WaitOneFrame( TutorialScriptParams p )
	{
		yield return null;
	}

	/// <summary>
	/// Sends "FTUE/&lt;tutorial&gt;/&lt;event&gt;" once per event name; for example "Intro" and
	/// "Start" give "FTUE/Intro/Start". Duplicates are filtered by event name alone, recorded in
	/// userState, so progress must be loaded.
	/// </summary>
	public static void SendAnalyticEvent( string tutorialName, string eventName )
	{
		if (!userState._sentAnalyticEvents.Contains( eventName ))
		{
			userState._sentAnalyticEvents.Add( eventName );
			StringBuilder sb = StaticStringBuilder.Init();
			sb.Append("FTUE/");
			sb.Append(tutorialName);
			sb.Append("/");
			sb.Append(eventName);
			var analyticsEventName = sb.ToString();
			Analytics.SendEventWithDefaults( analyticsEventName );
		}
	}

	private IEnumerator SendAnalyticEvent( TutorialScriptParams p )
	{
		var tutorialName = p.scriptState.screenTutorial.Name;
		var eventName  = p.scriptCallParams.get( "eventName" ).Value< string >();
		SendAnalyticEvent( tutorialName, eventName );

		yield break;

	}

	/// <summary>
	/// "properties" must be a JArray. Only "currency" is handled: it pushes the premium and
	/// standard balances when the SDK reports it has initialised, and logs a warning otherwise.
	/// Every other entry logs an error.
	/// </summary>
	private IEnumerator UpdateSwrveUserProperties( TutorialScriptParams p )
	{

		var tmp = p.scriptCallParams.get("properties");
		JArray propertyTypes = tmp as JArray;
		foreach (var property in propertyTypes)
		{
			if (property.Value<string>() == "currency")
			{
				CurrencyData userCurrencyDict = Manager<GameStateManager>.Instance.GetGameStateProxy( TeamType.User ).user.currency;
				int premiumBalance        = userCurrencyDict.balance [CurrencyType.Premium];
				int standardBalance       = userCurrencyDict.balance [CurrencyType.Standard];
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.Add( "premiumbalance", premiumBalance.ToString() );
				attributes.Add( "standardbalance", standardBalance.ToString() );

				if (SwrveComponent.Instance != null && SwrveComponent.Instance.SDK != null && SwrveComponent.Instance.SDK.Initialised)
				{
					SwrveComponent.Instance.SDK.UserUpdate( attributes );
				}
				else
				{
					Debug.LogWarning( "Failed to update user properties in tutorial, swrve is not yet initialized" );
				}
			}
			else
			{
				Debug.LogError("Attempting to update swrve user properties with invalid property type in tutorial");
			}
		}

		yield break;

	}

	/// <summary>
	/// Builds the message box from the call object itself. When the pressed button's name has an
	/// entry under "OnButton", those steps run before the wait clears; otherwise the wait clears at
	/// once. For example, "OnButton":{"Yes":[{"Call":[...]}]}.
	/// </summary>
	private IEnumerator ShowMessageBox( TutorialScriptParams p )
	{
		var cfg    = ( (JToken)p.scriptCallParams ).ToObject< MessageBoxConfig >();
		cfg.LocalizeText();
		p.scriptState.waiting = true;

		cfg.callback = delegate ( MessageBoxConfig.Button button )
		{
			JToken onButtonToken;
			JToken buttonToken;
			if (p.scriptCallParams.TryGetValue( "OnButton", out onButtonToken ) &&
				((JObject)onButtonToken).TryGetValue( button.ToString(), out buttonToken ))
			{
				StartCoroutine( ExecuteStepsAndClearWaiting((JArray) buttonToken, p.scriptState ) );
			}
			else
			{
				p.scriptState.waiting = false;
			}
		};

		EventManager.Raise( new ShowMessageBoxEvent( cfg ) );

		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Blocks until a TutorialEvent with the given type and data arrives. It then runs this same
	/// call object as a step, so a nested "Call" list inside it runs before the wait clears.
	/// </summary>
	private IEnumerator WaitForEvent( TutorialScriptParams p )
	{
		var settings = new JsonSerializerSettings();
		settings.Converters.Add( new TutorialEventConverter() );

		// The custom converter is needed to read the "Event" token into TutorialEventData.
		var eventData = p.scriptCallParams["Event"].ToObject< TutorialEventData >(
			JsonSerializer.Create( settings ) );


		p.scriptState.waiting = true;

		Action< TutorialEventType, string > handler = ( type, data ) =>
		{
			if (eventData.EventType == type && eventData.EventData == data)
			{
				StartCoroutine( ExecuteStepAndClearWaiting( p.scriptCallParams, p.scriptState ) );
			}
		};

		OnTriggerEventFn += handler;

		while (p.scriptState.waiting)
		{

			yield return null;
		}

		OnTriggerEventFn -= handler;
	}

	/// <summary>
	/// Blocks until the given transition trigger fires for "Screen", which defaults to the screen
	/// current when the step starts. It then runs this call object as a step, as WaitForEvent does.
	/// </summary>
	private IEnumerator WaitForScreenEvent( TutorialScriptParams p )
	{
		var screenName = p.scriptCallParams.get( "Screen", ScreenManager.Instance.CurrentScreen.ToString() ).ToEnum< Scenes >();
		var triggerType = p.scriptCallParams.get( "Event", string.Empty ).ToEnum< TutorialTrigger >();

		p.scriptState.waiting = true;

		Action< Scenes > handler = ( name ) =>
		{
			if (screenName == name)
			{
				StartCoroutine( ExecuteStepAndClearWaiting( p.scriptCallParams, p.scriptState ) );
			}
		};

		AddScreenTransitionEventHandler( triggerType, handler );

		while (p.scriptState.waiting)
		{
			yield return null;
		}

		_triggerEventCallbacks[triggerType] -= handler;
	}

	/// <summary>
	/// Combines delegates so that several waiting steps can share one trigger.
	/// </summary>
	private void AddScreenTransitionEventHandler( TutorialTrigger key, Action< Scenes > cb )
	{
		if (!_triggerEventCallbacks.ContainsKey( key ))
		{
			_triggerEventCallbacks[key] = cb;
		}
		else
		{
			_triggerEventCallbacks[key] += cb;
		}
	}

	/// <summary>
	/// bSave false lets batch callers mark many tutorials and save once. A save happens only when
	/// userState.CompleteTutorial reports true.
	/// </summary>
	private void DoMarkTutorialComplete( string tutorialName, bool bSave = true )
	{
		ScreenTutorials tutorialData = GetScreenTutorialsData();

		if (userState.CompleteTutorial( tutorialName, tutorialData ) && bSave)
		{
			Loom.RunAsync( () =>
			{
				WriteTutorialData();
			} );
		}
	}

	/// <summary>
	/// Marks sequence entries from the start up to and including the current tutorial. If the
	/// current one is not in Sequence, every entry is marked. It saves once at the end.
	/// </summary>
	private IEnumerator MarkTutorialAndSequenceComplete( TutorialScriptParams p )
	{
		var    currentTutorial = userState.GetCurrentTutorial( screenTutorials );
		foreach (string seq in screenTutorials.Sequence)
		{
			DoMarkTutorialComplete( seq, bSave: false );
			if (seq == currentTutorial)
			{
				break;
			}
		}

		Loom.RunAsync( () =>
		{

			WriteTutorialData();
		} );

		yield break;
	}

	private IEnumerator MarkTutorialComplete( TutorialScriptParams p )
	{
		var tutorialName = p.scriptCallParams.get("Tutorial", p.scriptState.screenTutorial.Name);
		DoMarkTutorialComplete( tutorialName );

		yield break;
	}

	/// <summary>
	/// Blocks interaction with the whole UI canvas until TurnOnInput is called.
	/// </summary>
	private IEnumerator TurnOffInput( TutorialScriptParams p )
	{
		ScreenManager.Instance.CanvasRootGroup.interactable = false;
		yield break;
	}

	private IEnumerator TurnOnInput( TutorialScriptParams p )
	{
		ScreenManager.Instance.CanvasRootGroup.interactable = true;
		yield break;
	}

	/// <summary>
	/// Shows a tutorial dialog by key and waits until it closes. This is for callers outside the
	/// scripts, and it ignores which button was pressed.
	/// </summary>
	public static IEnumerator ShowTutorialDialog(string dialogKey)
	{
		var dialogData = screenTutorials.Dialogs[dialogKey];

		bool waiting = true;
		var initParams = new ModalDialogManager.TutorialInitParams(dialogData, dialogKey);
		initParams.closedCB = delegate(int button)
		{
			Debug.Log("ZZZZZZZZZZZzZZZZZZZZZZ");
			waiting = false;
		};
		ModalDialogManager.Instance.ShowTutorialDialog(initParams);

		while (waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Script version of ShowTutorialDialog. "Dialog" defaults to the script's screen name, and the
	/// pressed button can choose follow-up steps through "OnButton", as in ShowMessageBox.
	/// </summary>
	private IEnumerator ShowTutorialDialog( TutorialScriptParams p )
	{
		var dialogName = p.scriptCallParams.get( "Dialog", p.scriptState.screenName.ToString() );

		var dialogData = screenTutorials.Dialogs[dialogName];

		p.scriptState.waiting = true;

		var initParams = new ModalDialogManager.TutorialInitParams(dialogData, dialogName);
		initParams.closedCB = delegate(int button)
		{
			JToken onButtonToken;
			JToken buttonToken;
			if (p.scriptCallParams.TryGetValue( "OnButton", out onButtonToken ) &&    // If there's an onButton node, follow that path
				((JObject)onButtonToken).TryGetValue( button.ToString(), out buttonToken ))
			{
				StartCoroutine( ExecuteStepsAndClearWaiting((JArray) buttonToken, p.scriptState ) );
			}
			else
			{
				p.scriptState.waiting = false;
			}
		};
		ModalDialogManager.Instance.ShowTutorialDialog( initParams );

		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Sends the current transaction as "FinishTutorial" and blocks the script. Only a callback
	/// with error code 0 and valid set releases the wait.
	/// </summary>
	private IEnumerator WaitForSuccessfullTransaction( TutorialScriptParams p )
	{
		p.scriptState.waiting = true;
		Manager<GameStateManager>.Instance.SendCurrentTransactionToServer("FinishTutorial", ( iError, valid, transactionID ) =>
		{
			if (iError == 0 && valid)
			{
				p.scriptState.waiting = false;
			}
			else
			{
				Debug.Assert( false, "waiting for transaction failed: " + iError );
			}
		} );

		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Loads the "dortelor/ui/&lt;Dialog&gt;" prefab and, if it has a dialog with a button, shows
	/// it with the tutorial camera on and the back button routed to it. The script blocks until
	/// that button's out animation finishes and the prefab is destroyed.
	/// </summary>
	private IEnumerator ShowInteractiveTutorialDialog( TutorialScriptParams p )
	{
		string dialogKey 			= p.scriptCallParams.get("Dialog", p.scriptState.screenName.ToString());
		string buttonCode 			= p.scriptCallParams.get("Button", string.Empty);
		bool   doSetup              = p.scriptCallParams.get("Setup", false);
		bool   startNextTutorial 	= p.scriptCallParams.get("StartNextTutorial", false);
		bool   turnOnInput          = p.scriptCallParams.get("TurnOnInput", false);
		long   initialWait          = p.scriptCallParams.get("InitialWait", 0L);

		var dialogData = screenTutorials.Dialogs[dialogKey];

		p.scriptState.waiting = true;

		if (initialWait != 0)
		{
			// InitialWait is read as whole seconds, since it is a long.
			yield return new WaitForSeconds(initialWait);
		}

		var tutorial   = (GameObject) Instantiate(Resources.Load("dortelor/ui/" + dialogKey));
		var tut = tutorial.gameObject.GetComponent<UI_Interactive_Tutorial_Dialog>();

		if (doSetup)
		{
			ScreenManager.Instance.GetScreen( ScreenManager.Instance.CurrentScreen ).TutorialSetup( null );
		}

		if (tut && tut.button)
		{
			_active_Tutorial = tut;

			tut.SetTutorialDialog(dialogData, transform, buttonCode);

			tut.button.onClick.AddListener(delegate
			{
				if (buttonCode == string.Empty)
				{
					AudioController.Play("TutorialDismiss");
				}
				// All cleanup runs after the out animation: unregistering back-button handling,
				// hiding the camera and destroying the prefab. Only then does the wait clear, so
				// the next step never sees the dialog.
				StartCoroutine(tut.StartOutAnimation(delegate(bool finished)
				{
					var currentListener = GetComponent<BackButtonListener>();
					BackButtonManager.Instance.UnregisterListener(currentListener);
					_active_Tutorial = null;
					InteractiveTutorialCamera.gameObject.SetActive(false);
					DestroyImmediate(tutorial.gameObject);
					p.scriptState.waiting = false;

					if (startNextTutorial)
					{
						StartCoroutine(StartNextSequence(p));
					}
				}));
			});

			InteractiveTutorialCamera.gameObject.SetActive(true);

			var backButtnListener = GetComponent<BackButtonListener>();
			BackButtonManager.Instance.RegisterListener( backButtnListener );
		}

		// Input is turned back on 0.2 seconds after the dialog is shown, not when the dialog
		// closes.
		if (turnOnInput)
		{
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(TurnOnInput(p));
		}

		while (p.scriptState.waiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// The stack is enumerated last-pushed first. For an object first deactivated (cached true) and
	/// then activated (cached false), restoring sets false and then true, ending at its original
	/// state.
	/// </summary>
	private IEnumerator RestoreGameObjects( TutorialScriptParams p )
	{
		foreach (GameObjectStateTracker buttonState in p.scriptState.buttonStates)
		{
			buttonState.RestoreState();
		}

		p.scriptState.buttonStates.Clear();

		yield break;
	}

	/// <summary>
	/// Script-callable cancel. It stops every coroutine on this behaviour, including the one
	/// running this step, but unlike the static CancelTutorial it does not restore tracked objects.
	/// </summary>
	private IEnumerator CancelTutorial( TutorialScriptParams p )
	{
		StopAllCoroutines();
		_runningScripts.Clear();
		yield break;
	}

	/// <summary>
	/// Tutorials without a Script section are not started at all, even if they have OnStart or
	/// OnComplete steps.
	/// </summary>
	private void RunScript( TutorialScript scriptState )
	{
		if (scriptState.screenTutorial.Script != null)
		{
			StartCoroutine(_RunScript( scriptState ));
		}
	}

	private IEnumerator ExecuteStepsAndClearWaiting( JArray steps, TutorialScript scriptState )
	{
		foreach (var step in steps)
		{
			yield return StartCoroutine( ExecuteStep( step, scriptState ) );
		}

		scriptState.waiting = false;
	}

	private IEnumerator ExecuteStepAndClearWaiting( JToken step, TutorialScript scriptState )
	{
		yield return StartCoroutine( ExecuteStep( step, scriptState ) );
		scriptState.waiting = false;
	}

	/// <summary>
	/// Runs one step's "Call" list. Each key of a call object is a coroutine method name on this
	/// behaviour, started by name with its JSON object as arguments. Only calls in the last object
	/// of the list are yielded on; earlier ones run alongside. For example,
	/// [{"TurnOffInput":{}},{"WaitForClick":{"Target":"X"}}] waits only for the click.
	/// </summary>
	private IEnumerator ExecuteStep( JToken step, TutorialScript scriptState )
	{
		if (userState.Skip)
		{   // This is a special case for our baked in (during initialization) callbacks.
			Log(" userState.Skip exiting.  Skip was set in a callback.");
			yield break;
		}

		JArray callList = step.get( "Call" ) as JArray;

		if (callList != null)
		{
			int stepIdx     = 0;

			foreach (JObject call in callList)
			{
				stepIdx++;
				foreach (KeyValuePair< string, JToken > kv in call)
				{
					string     fnName        = kv.Key;
					JObject    p             = (JObject)kv.Value;
					string     fnDescription = fnName + " " + p.ToString( Formatting.None );

					Log(" " + fnDescription);

					Coroutine iter = StartCoroutine(fnName, new TutorialScriptParams
					{
						scriptState      = scriptState,
						scriptCallParams = p
					} );

					if (iter == null)
					{
						Log("done " + fnName);
					}

					// Fires when a non-null coroutine comes back for any call before the last one,
					// since that call would run unawaited.
					Debug.Assert( iter == null || stepIdx == callList.Count, "Trying to wait on Coroutine '" + fnName + "'within a sequence of calls is not allowed.\nMove blocking call to it's own 'Call' block." );

					if (stepIdx == callList.Count)
					{
						yield return iter;
					}

					Log("coroutine done " + fnDescription);
					// Progress may switch to Skip during a call, for example through Skip or
					// MarkAllTutorialsComplete. The break then stops the remaining keys of this
					// call object.
					if (userState.Skip)
					{   // This is a special case for our baked in (during initialization) callbacks.
						Log(" userState.Skip exiting " + fnName);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs every step of one phase in order, repeating the whole list loopCount times; a loopCount
	/// of 0 runs nothing. Each step finishes before the next starts.
	/// </summary>
	private IEnumerator _RunScript( TutorialScript scriptState, JToken scriptTokens, int loopCount, string debugName )
	{
		if (scriptTokens != null)
		{
			int           stepCount   = scriptTokens.Count();

			Log( "***** RunScript " + debugName + " " + loopCount + " times." );
			for (int loackIndex = 0; loackIndex < loopCount; ++loackIndex)
			{
				Log( "************* RunScript " + debugName + " " + loackIndex );

				for (int stepIdx = 0; stepIdx < stepCount; ++stepIdx)
				{
					JToken step = scriptTokens [stepIdx];
					yield return StartCoroutine( ExecuteStep( step, scriptState ) );
				}
			}
		}
	}

	/// <summary>
	/// The phases always run in order: OnStart once, Script LoopCount times, OnComplete once. The
	/// script stays in _runningScripts for all of them, and completion is recorded only after
	/// OnComplete.
	/// </summary>
	private IEnumerator _RunScript( TutorialScript scriptState )
	{
		_runningScripts.Add( scriptState );

		if (scriptState.screenTutorial.OnStart != null && scriptState.screenTutorial.OnStart.Count > 0)
		{
			yield return StartCoroutine( _RunScript( scriptState, scriptState.screenTutorial.OnStart, 1, "OnStart" ) );
		}

		if (scriptState.screenTutorial.Script != null && scriptState.screenTutorial.Script.Count > 0)
		{
			yield return StartCoroutine( _RunScript( scriptState, scriptState.screenTutorial.Script, scriptState.screenTutorial.LoopCount, "Script" ) );
		}

		if (scriptState.screenTutorial.OnComplete != null && scriptState.screenTutorial.OnComplete.Count > 0)
		{
			yield return StartCoroutine( _RunScript( scriptState, scriptState.screenTutorial.OnComplete, 1, "OnComplete" ) );
		}

		if (scriptState.screenTutorial.AutoMarkComplete)
		{
			DoMarkTutorialComplete( scriptState.screenTutorial.Name );
		}

		_runningScripts.Remove( scriptState );
	}

	private List<ScreenTutorial> GetTriggerTutorials()
	{
		if (userState != null)
		{
			ScreenTutorials tutorialData = GetScreenTutorialsData();
			List<ScreenTutorial> triggerTutorials = userState.GetTriggerTutorials(tutorialData);
			return triggerTutorials;
		}
		return null;
	}

	/// <summary>
	/// Returns the tutorial userState reports as current, or null when there is none or no progress
	/// is loaded. It also copies the dictionary key into the tutorial's Name, which later name
	/// comparisons depend on.
	/// </summary>
	private static ScreenTutorial GetScreenTutorial()
	{
		if (userState != null)
		{
			ScreenTutorials tutorialData = GetScreenTutorialsData();
			string currentTutorialId = userState.GetCurrentTutorial( tutorialData );

			if (!string.IsNullOrEmpty( currentTutorialId ))
			{
				ScreenTutorial tutorial        = tutorialData.Tutorials[currentTutorialId];
				tutorial.Name = currentTutorialId;
				return tutorial;
			}
		}

		return null;
	}

	public static bool IsTutorialSequenceFlowActive()
	{
		return GetScreenTutorial() != null;
	}

	/// <summary>
	/// Returns an action that opens the current tutorial's ShowScreen. It returns null when no
	/// definitions are loaded, no tutorial is current, or that tutorial has no ShowScreen.
	/// </summary>
	private Action _GetInitialScreenOverride()
	{
		ScreenTutorials tutorialData = GetScreenTutorialsData();
		if (tutorialData != null)
		{
			var tutorial = GetScreenTutorial();
			if (tutorial != null && !string.IsNullOrEmpty(tutorial.ShowScreen))
			{
				var id = tutorial.ShowScreen.ToEnum<Scenes>();
				return () => ScreenManager.Instance.ShowScreen(id, "Default_In", "Default_Out");
			}
		}

		return null;
	}

	public static Action GetInitialScreenOverride()
	{
		if (_instance != null)
		{
			return _instance._GetInitialScreenOverride();
		}
		return null;
	}

	public static string GetCurrentSmokeTestComment()
	{
		if (_instance != null)
		{
			return _instance._currentSmokeTestComment;
		}
		return DEFAULT_SMOKE_TEST_COMMENT;
	}

	/// <summary>
	/// One-shot override: it returns the stored screen once and clears it, and falls back to the
	/// given name when nothing is stored.
	/// </summary>
	private string _GetNextScreenOverride(string screenName)
	{
		string nextScreenOverride = _nextScreenOverride ?? screenName;
		_nextScreenOverride = null;
		return nextScreenOverride;
	}

	static TutorialManagerBehaviour _instance;

	private void Update()
	{
		_tickCount++;
	}

	public static void OnScreenTransitionInComplete( ScreenEvent.TransitionInComplete e, System.Object target )
	{
		Log("OnScreenTransitionInComplete " + e.screen.GetSceneId() );
		OnScreenTransition( TutorialTrigger.Trigger_OnScreenTransitionInComplete, e.id, e.screen );
	}

	/// <summary>
	/// Dispatch order is fixed. First come the callbacks of waiting WaitForScreenEvent steps. Next,
	/// the current sequence tutorial starts if its ScreenTrigger for this trigger matches the
	/// screen and it is not already running. Last, every trigger tutorial whose ScreenTrigger
	/// matches starts, with no running check.
	/// </summary>
	public static void OnScreenTransition( TutorialTrigger triggerType, Scenes id, UIScreen screen )
	{
		if (_instance != null)
		{
			var callback = _instance._triggerEventCallbacks.getValue(triggerType);

			if (callback != null)
			{
				callback( id );
			}

			// Setup next tutorial if it fits
			var currTutorial = GetScreenTutorial();
			if (currTutorial != null && currTutorial.ScreenTrigger.getValue( triggerType ) == screen.GetSceneId())
			{
				bool bRunning = false;
				foreach (var script in _instance._runningScripts)
				{
					if (script.screenTutorial.Name == currTutorial.Name)
					{
						bRunning = true;
						break;
					}
				}

				if (!bRunning)
				{
					var currScript = new TutorialScript( id, currTutorial );
					_instance.RunScript( currScript );
				}
			}

			// Setup triggered tutorials if they fit
			var triggerTutorials = _instance.GetTriggerTutorials();

			if (triggerTutorials != null)
			{
				foreach (var tutorial in triggerTutorials)
				{
					if (tutorial != null && tutorial.ScreenTrigger.getValue( triggerType ) == screen.GetSceneId())
					{
						var script = new TutorialScript( id, tutorial );
						_instance.RunScript( script );
					}
				}
			}
		}
		else
		{
			Debug.Assert( false, "TutorialManagerBehaviour not initialized" );
		}
	}

	/// <summary>
	/// A null screen is ignored. Otherwise the entering scene is added to every running script's
	/// allScenes before dispatch, so steps that react to this transition can address the new
	/// screen.
	/// </summary>
	public static void OnScreenTransitionInStart( ScreenEvent.TransitionInStart e, System.Object target )
	{
		if (e.screen == null)
		{
			Debug.LogWarning("TutorialManagerBehaviour OnScreenTransitionInStart callback received null screen! Ignoring tutorial setup.");
			return;
		}

		Scenes id = e.id;

		if (_instance != null)
		{
			Log("OnScreenTransitionInStart " + e.screen.GetSceneId() );
			foreach (var script in _instance._runningScripts)
			{
				if (!script.allScenes.ContainsKey( id ))
				{
					script.allScenes.Add( id, ScreenManager.Instance.GetScenes()[id].GetGameObject() );
				}
			}
			OnScreenTransition( TutorialTrigger.Trigger_OnScreenTransitionInStart, id, e.screen );
		}
		else
		{
			Debug.Assert( false, "TutorialManagerBehaviour not initialized" );
		}
	}

	/// <summary>
	/// Dispatch happens before the scene is removed from running scripts, so out-complete handlers
	/// can still reach the leaving screen.
	/// </summary>
	public static void OnScreenTransitionOutComplete( ScreenEvent.TransitionOutComplete e, System.Object target )
	{
		Scenes id = e.id;

		if (_instance != null)
		{
			OnScreenTransition( TutorialTrigger.Trigger_OnScreenTransitionOutComplete, id, e.screen );

			foreach (var script in _instance._runningScripts)
			{
				if (script.allScenes.ContainsKey( id ))
				{
					script.allScenes.Remove( id );
				}
			}
		}
		else
		{
			Debug.Assert( false, "TutorialManagerBehaviour not initialized" );
		}
	}

	/// <summary>
	/// Feeds the event to waiting steps first, then starts every trigger tutorial whose
	/// Trigger_OnTutorialEvent matches both type and data, on the current screen.
	/// </summary>
	void TriggerEvent( TutorialEvent evt, System.Object target )
	{
		var eventData = evt.Event.EventData;
		var eventType = evt.Event.EventType;
		if (OnTriggerEventFn != null)
		{
			OnTriggerEventFn( eventType, eventData );
		}

		var triggerTutorials = _instance.GetTriggerTutorials();

		if (triggerTutorials != null)
		{
			foreach (var tutorial in triggerTutorials)
			{
				if (tutorial != null && tutorial.Trigger_OnTutorialEvent != null)
				{
					if (tutorial.Trigger_OnTutorialEvent.EventType == eventType &&
						tutorial.Trigger_OnTutorialEvent.EventData == eventData)
					{
						var script = new TutorialScript( ScreenManager.Instance.CurrentScreen, tutorial );
						_instance.RunScript( script );
					}
				}
			}
		}

	}

	/// <summary>
	/// Prefixes the frame number, left-aligned in six characters; for example, frame 42 gives "[42
	/// ] text".
	/// </summary>
	public static void Log( string text )
	{
		Debug.Log( string.Format( "[{0,-6}] {1}", Time.frameCount, text ), "tutorial" );
	}

	public static void Log( string format, params object[] args )
	{
		Debug.Log( string.Format( format, args ) );
	}

	/// <summary>
	/// Restores the objects that each running script changed, then stops all coroutines. Each
	/// restore coroutine has no yield before its loop, so it finishes inside StartCoroutine before
	/// StopAllCoroutines runs.
	/// </summary>
	public static void CancelTutorial()
	{
		if (_instance != null)
		{
			foreach (TutorialScript script in _instance._runningScripts)
			{
				TutorialScriptParams p = new TutorialScriptParams();
				p.scriptCallParams = null;
				p.scriptState = script;
				_instance.StartCoroutine( _instance.RestoreGameObjects( p ) );
			}

			_instance.StopAllCoroutines();
			_instance._runningScripts.Clear();
		}
	}

	#region Private Classes

	/// <summary>
	/// Records an object's activeSelf before forcing a new state, and applies that state to its
	/// CanvasGroup's raycast blocking and interactability. RestoreState puts the recorded value
	/// back on the object and its CanvasGroup.
	/// </summary>
	private class GameObjectStateTracker
	{
		private bool _enabledCachedState;
		private GameObject _go;

		public static GameObjectStateTracker Create( TutorialScriptParams p, GameObject button, bool newState )
		{
			GameObjectStateTracker testButton = new GameObjectStateTracker();
			testButton._enabledCachedState = button.activeSelf;
			button.SetActive( newState );

			var cg = button.GetComponent< CanvasGroup >();
			if (cg != null)
			{
				cg.blocksRaycasts = newState;
				cg.interactable   = newState;
			}
			testButton._go         = button;
			p.scriptState.buttonStates.Push( testButton );
			return testButton;
		}

		public void RestoreState()
		{
			var cg = _go.GetComponent< CanvasGroup >();
			if (cg != null)
			{
				cg.interactable   = _enabledCachedState;
				cg.blocksRaycasts = _enabledCachedState;
			}

			_go.SetActive( _enabledCachedState );
		}
	}

	/// <summary>
	/// Per-run state of one tutorial: the screen it belongs to, the scene roots its steps can
	/// address, the waiting flag that blocking steps poll, and the stack of object changes to undo.
	/// </summary>
	private class TutorialScript
	{
		public Scenes                           screenName;
		public ScreenTutorial                   screenTutorial;
		public GameObject                       contentRoot;
		public Dictionary< Scenes, GameObject > allScenes;
		public bool                             waiting;
		public Stack< GameObjectStateTracker >  buttonStates = new Stack< GameObjectStateTracker >();
		public List< JToken >                   scriptTokenQ;

		/// <summary>
		/// Collects every currently active scene. The script's own scene becomes contentRoot unless
		/// it is None, and is always stored by indexer; with None the stored root is null, and an
		/// existing entry is overwritten rather than duplicated.
		/// </summary>
		public TutorialScript( Scenes sceneId, ScreenTutorial _screenTutorial )
		{
			var scenes = ScreenManager.Instance.GetScenes();
			scriptTokenQ = new List<JToken>();
			screenName = sceneId;
			screenTutorial = _screenTutorial;
			allScenes = new Dictionary<Scenes, GameObject>();

			foreach (KeyValuePair< Scenes, ScreenManager.ScreenInfo > kvp in scenes)
			{
				UIScreen s = kvp.Value.Screen;
				Scenes   id = kvp.Key;

				if (s.GetSceneActiveState())
				{
					Log("adding active scene " + id.ToString() );
					allScenes.Add( id, s.gameObject );
				}
			}

			if (sceneId != Scenes.None)
			{
				Log("adding scene as content root" + sceneId.ToString() );
				contentRoot = scenes[sceneId].GetGameObject();
			}

			allScenes[sceneId] = contentRoot;
		}
	}

	#endregion
}
