/*
 * Drives app startup as a chain of Unity coroutines and logs timing for each named step. Boot runs
 * the stages: one-time early setup, Sky initialization with concurrent server game-state and
 * tuning requests, the local tuning cache load, card pool warm-up, and screen loading, which binds
 * an additively loaded master scene or loads the main screens. It then handles network error
 * dialogs with retry, shows the first screen and raises the boot events. The stages coordinate
 * through instance flags that callbacks clear while Boot polls once per frame. BootItems records
 * steps that must run only once, so a RebootEvent can stop the running coroutines, reset screens
 * and rerun Boot while skipping those steps.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using dortelor.tech;
using ZendaTro;
using dortelor.game;
using Sky;
using System.Collections;
using System.Collections.Generic;
using Unibill.Impl;
using Unibill;
using System;
using dortelor.tech.ui;
using dortelor.tech.ObjectPool;
using Debugger = System.Diagnostics.Debugger;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace dalnevex.soccer
{
    public class MainBootstrap : MonoBehaviour
    {
        /// <summary>
        /// Maps each currently open event name to the TickDelta at which it started; EndEvent
        /// removes the entry, so the count shows how many events are still open.
        /// </summary>
        static Dictionary<string,int> eventTicks = new Dictionary<string,int>();
        /// <summary>
        /// Text for the next log line; it is replaced by an empty 4 KB buffer after every Write, so
        /// each line holds a single start or end record.
        /// </summary>
        static StringBuilder events = new StringBuilder(1024 * 4);

        public bool BootMasterScene = false;
        /// <summary>
        /// Set by Reboot and cleared as soon as Boot starts again, so it is true only between a
        /// reboot request and the next boot run.
        /// </summary>
        public static bool isRestarting = false;
        private bool _skyApiRequestsSent;
        private bool _cachedTuningLoaded;

        /// <summary>
        /// Captured when the type is first initialized, so TickDelta counts milliseconds from then
        /// rather than from Awake.
        /// </summary>
        static int _startTick = Environment.TickCount;
        static int TickDelta
        {
            // Environment.TickCount wraps after about 24.9 days, but C# integer subtraction is
            // unchecked by default, so the difference stays correct across one wrap.
            get { return Environment.TickCount - _startTick; }
        }

        /// <summary>
        /// Calling this again for a name that is still open overwrites its start tick; the log line
        /// is written at once, holding only the text "start:" followed by the name and a slash.
        /// </summary>
        public static void StartEvent(string eventText)
        {
            MainBootstrap.eventTicks[eventText] = MainBootstrap.TickDelta;
            MainBootstrap.events.Append("start:").Append(eventText).Append("/");
            MainBootstrap.Write();
            MainBootstrap.events = new StringBuilder(1024 * 4);
            dortelor.tech.Profile.StartProfile(eventText);
        }

        private static void Log(string line)
        {
            Debug.Log(line, "profile");
        }

        static int LastEventTick = 0;
        static void Write()
        {
            LastEventTick = TickDelta - LastEventTick;
            // Mono used and heap sizes are turned from bytes into whole megabytes by integer
            // division, so 5,767,168 bytes logs as 5.
            uint mb = Profiler.GetMonoUsedSize() / 1024 / 1024;
            uint hp = Profiler.GetMonoHeapSize() / 1024 / 1024;
            string v = events.ToString();

            // {0,5} and {1,3} right-align the tick count and frame number in 5 and 3 characters so
            // columns line up across lines; wider values just extend the field.
            Log(string.Format("boot:[{0,5}][{1,3}] used:{2,10} heap:{3,10} events:{4}", TickDelta, Time.frameCount, mb, hp, v));

            LastEventTick = TickDelta;
        }

        public static void EndEvent(string eventText)
        {
            // The indexer get throws KeyNotFoundException for a name that was never started, which
            // is why callers that may end an event more than once check ContainsKey first; the
            // entry is overwritten with the elapsed milliseconds.
            MainBootstrap.eventTicks[eventText] = MainBootstrap.TickDelta - MainBootstrap.eventTicks[eventText];

            dortelor.tech.Profile.EndProfile(eventText);

            // The count is taken before the entry is removed, so it includes this event: with
            // MainBootstrap.Boot and LoadStep1 open, ending LoadStep1 writes
            // "end:LoadStep1/2/MainBootstrap.Boot".
            events.Append("end:").Append(eventText).Append("/").Append(eventTicks.Count);
            foreach (var kvp in MainBootstrap.eventTicks)
            {
                if (kvp.Key != eventText)
                    MainBootstrap.events.Append("/").Append(kvp.Key);
            }
            MainBootstrap.Write();
            MainBootstrap.eventTicks.Remove(eventText);
            MainBootstrap.events = new StringBuilder(1024 * 4);
        }

        void Awake() {

            // The logger must be set up before the first StartEvent, because Write logs through
            // dortelor.tech.Debug.
            InitDebugger();

            StartEvent("MainBootstrap.Awake");

            // The base for SessionTimeTicks and for the total load time Boot logs.
            StartTime = Environment.TickCount;

            // set up the manager behaviour object
            gameObject.AddComponent<ManagerBehaviour>();
            // Adding ManagerBehaviour above makes Unity run its Awake during AddComponent, which
            // marks this GameObject DontDestroyOnLoad, so the bootstrap and its BootItems outlive
            // scene loads.
            EndEvent("MainBootstrap.Awake");
        }

        public static void InitDebugger()
        {
            // The file logger is created only on a dev server; Debug.Initialize below runs in
            // every case.
            if (SkyConfig.isDevServer)
            {
                DebugLogger.Init("bbsoccer_log.txt");
            }

            Debug.Initialize(Debug.Platform.Editor, new HHReleaseFormatter(), new HHReleaseFilter(),
                "default", false);
        }

        public void OnDestroy()
        {
            Debug.Dispose();
        }

        void OnEnable()
        {
            // The reboot handler is registered only while this component is enabled, so a disabled
            // bootstrap ignores RebootEvent.
            EventManager.AddListener<RebootEvent>(Reboot);
        }

        void OnDisable()
        {
            EventManager.RemoveListener<RebootEvent>(Reboot);
        }

        void Start()
        {
            MainBootstrap.StartEvent("MainBootstrap.Start");
            // Boot runs synchronously up to its first yield, so the MainBootstrap.Start end line
            // is written after Boot has opened its first events and started InitializeSkyCommand.
            StartCoroutine(Boot());
            MainBootstrap.EndEvent("MainBootstrap.Start");
        }

        void Reboot(RebootEvent e, System.Object target)
        {
            // Clear additional errors
            errors.Clear();
            // Assigning null drops every OnError subscriber, not only OnSkyError; Boot subscribes
            // OnSkyError again when it restarts.
            SkyApiSports.OnError = null;

            isRestarting = true;
            // Ends the in-progress Boot, its wait loops and any queued boot functions that have
            // not run yet, since all of them were started on this behaviour.
            StopAllCoroutines();
            StartCoroutine(RebootCoro());
        }

        private IEnumerator RebootCoro()
        {
            // clear away any dialogs from the latest game
            ModalDialogManager.Instance.PurgeDialogStack();

            // unload current screens and load new ones
            yield return StartCoroutine(ScreenManager.Instance.Reboot());

            // BootItems is kept across the reboot, so one-time steps such as LoadStep1,
            // InitializeSky and Unibiller.Initialise are skipped on this second run.
            yield return StartCoroutine(Boot());
        }

        public event System.Action OnBootComplete;
        /// <summary>
        /// Sky errors collected during boot, from OnSkyError or a failed InitializeSky;
        /// HandleNetworkErrors keeps showing dialogs while the list is not empty.
        /// </summary>
        private List<SkyApiSports.ErrorData> errors = new List<SkyApiSports.ErrorData>();
        /// <summary>
        /// Cleared by the callback Boot passes to the first InitializeSkyCommand;
        /// HandleNetworkErrors waits on it.
        /// </summary>
        private bool _waitOnInitializeSkyCommand = true;
        /// <summary>
        /// Cleared when the screen manager finishes loading or binding screens; LoadTuning waits on
        /// it before showing the upgrade dialog.
        /// </summary>
        private bool _waitOnInitializeScreenManger = true;

        /// <summary>
        /// Names of one-time boot steps that have completed; each such step checks this set, so
        /// reboots skip it.
        /// </summary>
        private HashSet<string> BootItems = new HashSet<string>();

        private void OnSkyError(SkyApiSports.ErrorCode error, JObject data)
        {
            errors.Add(new SkyApiSports.ErrorData(error, data));

            Debug.LogWarning(error.ToString());
            if (data != null)
            {
                Debug.LogWarning(data.ToString());
            }
        }

        IEnumerator Boot()
        {
            // OnSkyError stays subscribed until HandleNetworkErrors finishes, so Sky errors raised
            // after that point are not collected.
            SkyApiSports.OnError += OnSkyError;

            isRestarting = false;

            MainBootstrap.StartEvent("MainBootstrap.Boot");

            MainBootstrap.StartEvent("LoadStep1");
            if (!BootItems.Contains("LoadStep1"))
            {
                // Deferred by one frame through QueueBootFunction, while BuildConfig.Load below
                // runs immediately in this frame.
                QueueBootFunction(delegate
                {
                    ThirdPartyManager.InitializeEarly();
                    Analytics.Initialize();

                    Interactivity.NISPlayer.LoadInteractivityNISMetaData();
                });
                BuildConfig.Load();

                BootItems.Add("LoadStep1");
            }
            MainBootstrap.EndEvent("LoadStep1");

            _waitOnInitializeSkyCommand = true;

            MainBootstrap.StartEvent("WaitOnInitializeSkyCommand");

            // The callback clears the wait flag whether the value is true or false; failure is
            // signalled through the errors list instead.
            StartCoroutine(InitializeSkyCommand(delegate(bool error)
            {
                _waitOnInitializeSkyCommand = false;
                MainBootstrap.EndEvent("WaitOnInitializeSkyCommand");
            }));

            // Only invoke tuning loading logic once we know Sky requests have been sent.
            while (_skyApiRequestsSent == false)
            {
                yield return null;
            }

            // LoadCachedTuning has no yield before it ends, so it runs to completion inside this
            // call and _cachedTuningLoaded is already true when control returns.
            StartCoroutine(LoadCachedTuning());

            // A local captured by the card-pool callback below; Boot polls it only after
            // SetupComplete, so pool setup overlaps with screen loading.
            bool WaitOnCardPoolInit = true;

            if (WaitOnCardPoolInit)
            {
                QueueBootFunction(() =>
                {
                    // Pool sizes per card prefab type: 10 Large, 12 MatchFlow and 29 Mini.
                    hhDictionary<CardTypes.CardPrefabType, int> prefabCount = new hhDictionary<CardTypes.CardPrefabType, int>();
                    prefabCount.Add(CardTypes.CardPrefabType.Large, 10);
                    prefabCount.Add(CardTypes.CardPrefabType.MatchFlow, 12);
                    prefabCount.Add(CardTypes.CardPrefabType.Mini, 29);

                    MainBootstrap.StartEvent("WaitOnCardPoolInit");
                        StartCoroutine(CardManager.Instance.InitCardPools(() =>
                        {
                            WaitOnCardPoolInit = false;
                            MainBootstrap.EndEvent("WaitOnCardPoolInit");
                        }, prefabCount));
                });
            }

            if (BootMasterScene)
            {
                MainBootstrap.StartEvent("LoadLevelAdditiveAsync('master')");
                yield return Application.LoadLevelAdditiveAsync("master");
                MainBootstrap.EndEvent("LoadLevelAdditiveAsync('master')");

                GameObject root = GameObject.Find("CanvasRoot");
                GameObject preboot = GameObject.Find("PrebootCanvasRoot");
                // Moves every child of PrebootCanvasRoot under CanvasRoot; passing false to
                // SetParent keeps local values rather than world position. Both objects must exist
                // once the master scene is loaded, because GameObject.Find returns null and the
                // next member access would throw.
                foreach (Transform t in preboot.transform.GetChildren())
                {
                    t.SetParent(root.transform, false);
                    if (t.GetComponent<Canvas>() != null)
                    {
                        RectTransform rt = t.RectTransform();
                        rt.anchoredPosition3D = Vector3.zero;
                        rt.localScale = Vector3.one;
                        rt.anchorMin = Vector2.zero;
                        rt.anchorMax = Vector2.one;
                        rt.sizeDelta = Vector2.zero;
                    }
                }

                // Removed at once rather than at the end of the frame, since all its children now
                // live under CanvasRoot.
                DestroyImmediate(preboot);

                Transform bootCanvasTrans = ExtensionMethods.FindChildOnlyByName(root.transform, "Boot_Canvas");
                Canvas root_Canvas = root.GetComponent<Canvas>();
                root_Canvas.worldCamera = Camera.main;

                // The master scene's canvases are handed to the ScreenManager before Init and
                // BindLoadedScreens run.
                ScreenManager.Instance.BootCanvas = bootCanvasTrans.GetComponent<Canvas>();
                ScreenManager.Instance.CanvasRoot = root_Canvas;
                ScreenManager.Instance.CanvasRootGroup = root.GetComponent<CanvasGroup>();
            }

            var screenManager = ScreenManager.Instance;
            screenManager.Init();

            _waitOnInitializeScreenManger = true;

            // Both choices take a completion callback: BindLoadedScreens when the master scene was
            // loaded above, otherwise LoadMain.
            Func<Action, IEnumerator> initCoro = null;
            if (BootMasterScene)
            {
                initCoro = screenManager.BindLoadedScreens;
            }
            else
            {
                initCoro = screenManager.LoadMain;
            }

            MainBootstrap.StartEvent("WaitOnInitializeScreenManger");
            StartCoroutine(initCoro(delegate
            {
                _waitOnInitializeScreenManger = false;
                MainBootstrap.EndEvent("WaitOnInitializeScreenManger");
            }));

            while (_waitOnInitializeScreenManger)
            {
                yield return null;
            }

            MainBootstrap.StartEvent("loadingInteractivity");

            // begin loading the core interactivities that can be reuse thought the app
            Coroutine interactivityHandle = StartCoroutine(MatchFlowBehaviour.LoadInteractivity());

            // The interactivity loading started above runs alongside this call, which waits until
            // Sky initialization is settled and every reported error has been retried away or
            // skipped by the user.
            yield return StartCoroutine(HandleNetworkErrors());

            // Queued only on the first boot; the text bible update reads tuning from
            // GameStateManager, which LoadCachedTuning has already filled.
            if (!BootItems.Contains("ThirdPartyManager.InitializeLate"))
            {
                QueueBootFunction(() => ThirdPartyManager.InitializeLate());
                QueueBootFunction(() =>
                {
                    LocalizationManager localizationManager = Manager<LocalizationManager>.Instance;
                    localizationManager.UpdateTextBible(Manager<GameStateManager>.Instance.tuning.textbibles, () => { });
                });

                BootItems.Add("ThirdPartyManager.InitializeLate");
            }

            // Yielding a Coroutine handle waits until that coroutine has finished, which may
            // already be the case.
            yield return interactivityHandle;

            MainBootstrap.EndEvent("loadingInteractivity");

            // StartTime is set only in Awake, so after a reboot this total also counts the time
            // before the reboot.
            int bootTime = Environment.TickCount - StartTime;

            Log("Profile: Total load time: " + bootTime);

            screenManager.SetupComplete();

            // Card pools must be ready before ScreenLoadComplete is raised and the first screen is
            // shown.
            while (WaitOnCardPoolInit)
            {
                yield return null;
            }

            EventManager.Raise(new ScreenLoadComplete());
            screenManager.ShowInitialScreen();

            // A tutorial override, when present, replaces the Splash screen as the first screen
            // shown.
            var overrideCoroutine = TutorialManagerBehaviour.GetInitialScreenOverride();
            if (overrideCoroutine != null)
            {
                overrideCoroutine.Invoke();
            }
            else
            {
                screenManager.ShowScreen(Scenes.Splash, "Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add);    
            }

            

            string localTeamId = Manager<GameStateManager>.Instance.GetLocalTeamId();
            // The long-lived connection starts only for a non-null, non-empty local team id.
            if (localTeamId != null && localTeamId != string.Empty)
            {
                Sky.LongLivedConnection.Start(localTeamId);
            }

            EventManager.Raise(new BootCompleteEvent());

            MainBootstrap.EndEvent("MainBootstrap.Boot");

            dortelor.tech.Profile.PrintResults();


            ObjectPool.IsRebooting = false;

            // Runs after BootCompleteEvent, so the unsupported-device dialog, when shown, holds
            // back only the remaining steps below.
            yield return StartCoroutine(WaitOnUnsupportedDevices());

            if (!BootItems.Contains("Unibiller.Initialise"))
            {
                Unibiller.Initialise();
                BootItems.Add("Unibiller.Initialise");
            }

            CoroutineManager.StartCoroutine(ReceivedMemoryWarningCoro());
        }

        /// <summary>
        /// Waits for the first InitializeSkyCommand, then shows a server error dialog for each
        /// round of errors. For each round it either retries InitializeSkyCommand or, when the user
        /// picks No, loads a null game state and disables sending.
        /// </summary>
        private IEnumerator HandleNetworkErrors()
        {
            StartEvent("HandleNetworkErrors");

            bool skipError = false;

            // If errors arrived while the first InitializeSkyCommand is still pending, the wait is
            // skipped so the error dialog can be shown at once.
            if (errors.Count != 0 && _waitOnInitializeSkyCommand)
            {
                Console.WriteLine("***********************************************************");
                Console.WriteLine("***********************************************************");
                Console.WriteLine("HandleNetworkErrors: SkyCommand not initialized and there are errors!");
            }
            else
            {
                while (_waitOnInitializeSkyCommand)
                {
                    Console.WriteLine("_waitOnInitializeSkyCommand");
                    yield return null;
                }
            }

            while (errors.Count > 0)
            {
                Console.WriteLine("while (errors.Count > 0)");
                bool WaitOnDialog = true;

                // Only the first error is shown; the dialog callback clears the whole list, so any
                // other errors from the same round are dropped.
                Manager<GameStateManager>.Instance.TransactionManager.ShowServerErrorMessageBox(errors[0].errorCode, errors[0].data, (button) =>
                {
                    errors.Clear();
                    WaitOnDialog = false;

                    // No skips the retry: the game state is loaded from a null server state and
                    // the transaction manager stops sending.
                    if (button == MessageBoxConfig.Button.No)
                    {
                        skipError = true;
                        Manager<GameStateManager>.Instance.LoadGamestateFromServer(null);
                        Manager<GameStateManager>.Instance.TransactionManager.DisableSend();
                    }
                });

                while (WaitOnDialog)
                {
                    Console.WriteLine("WaitOnDialog");
                    yield return null;
                }

                // Otherwise InitializeSkyCommand runs again; errors it reports, through OnSkyError
                // or its own Network entry, refill the list and the loop shows another dialog,
                // while a clean retry leaves the list empty and ends the loop.
                if (!skipError)
                {
                    // The empty callback leaves _waitOnInitializeSkyCommand untouched during
                    // retries.
                    yield return StartCoroutine(InitializeSkyCommand(delegate(bool error) { }));
                }
            }

            // Raised whether Sky recovered or the user skipped, and OnSkyError is removed only
            // after the error loop ends.
            EventManager.Raise(new SkyInitializeCompleteEvent());
            SkyApiSports.OnError -= OnSkyError;

            EndEvent("HandleNetworkErrors");
        }

        /// <summary>
        /// Initializes Sky once, then requests the server game state and tuning at the same time
        /// and applies the state. cb receives true on success and false on failure; only the
        /// failed-InitializeSky path adds its own Network error here.
        /// </summary>
        private IEnumerator InitializeSkyCommand(Action<bool> cb)
        {
            // Reset so Boot's wait loop sees this run's requests being sent, not a previous run's
            // flag.
            _skyApiRequestsSent = false;

            if (!BootItems.Contains("InitializeSky"))
            {
                MainBootstrap.StartEvent("InitializeSky");
                bool skySuccess = false;
                yield return StartCoroutine(SkyApiSports.GetSkyClient().InitializeSky(delegate(bool success)
                    {
                        skySuccess = success;
                }));

                // BootItems is not marked on failure, so a retry from HandleNetworkErrors attempts
                // InitializeSky again.
                if (!skySuccess)
                {
                    // Must invoke callback first.
                    _skyApiRequestsSent = true;
                    // Setting _skyApiRequestsSent above releases Boot's wait loop even though no
                    // requests were sent; the Network entry makes HandleNetworkErrors show a
                    // dialog.
                    errors.Add(new SkyApiSports.ErrorData(SkyApiSports.ErrorCode.Network, null));
                    cb(false);

                    yield break;
                }
                MainBootstrap.EndEvent("InitializeSky");
                BootItems.Add("InitializeSky");
            }


            if (!BootItems.Contains("Initialize_OnInstallId"))
            {
                ThirdPartyManager.Initialize_OnInstallId(Sky.SkyClient.installationID);

                BootItems.Add("Initialize_OnInstallId");
            }


            bool NetworkError = false;
            bool WaitOnLoadTuning = true;

            bool WaitOnGetServerGameState = true;
            JObject stateObject = null;

            MainBootstrap.StartEvent("WaitOnGetServerGameState");
            // Starts at 1, so it stays non-zero unless the callback reports 0.
            int iGetServerGameStateError = 1;
            // Each of the two concurrent callbacks only records its result and clears its own wait
            // flag.
            StartCoroutine(SkyApiSports.GetServerGameState(delegate(int _iError, JObject _state)
                {
                    NetworkError = NetworkError || _iError != 0;

                    iGetServerGameStateError = _iError;
                stateObject = _state;

                    WaitOnGetServerGameState = false;

                    MainBootstrap.EndEvent("WaitOnGetServerGameState");
                }));

            StartCoroutine(LoadTuning(delegate(bool error)
            {
                NetworkError = NetworkError || error;

                WaitOnLoadTuning = false;
            }));

            // Set once both requests have been started, which lets Boot go on to LoadCachedTuning.
            _skyApiRequestsSent = true;

            // Waits for both results, but any reported error ends the wait at once even if the
            // other request is still running.
            while (!NetworkError && (WaitOnLoadTuning || WaitOnGetServerGameState))
            {
                yield return null;
            }

            if (NetworkError)
            {
                cb(false);
                yield break;
            }


            if (iGetServerGameStateError == 0)
            {
                // A null state object yields a null GameStateData, which is passed to
                // LoadGamestateFromServer as is.
                JsonSerializer serializer = JsonSerializer.Create(SkySerializer.ReaderSettings);
                GameStateData gameState = (stateObject != null) ? stateObject.ToObject<GameStateData>(serializer) : null;
                

                ITuningData tuning = Manager<GameStateManager>.Instance.tuning;
                Manager<GameStateManager>.Instance.LoadGamestateFromServer(gameState);
                // Session number, team rebalance and achievement state are updated in this order,
                // all after the server state is loaded.
                Manager<GameStateManager>.Instance.DoTransform(TransformApi.IncrementSessionNumber);
                Manager<GameStateManager>.Instance.DoTransform(TransformApi.RebalanceTeam);
                Manager<GameStateManager>.Instance.DoTransformWithResult(TransformApi.UpdateAchievementState);

                var proxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
                var userData = proxy.user;

                // With no stored version only "1.0.2" is recorded; any other stored value, such as
                // "1.0.1", first triggers OnVersionUpdated and is then replaced; a matching value
                // changes nothing.
                if (string.IsNullOrEmpty(userData.lastVersionSeen))
                {
                    UpdateLastSeenVersion();
                }
                else if ("1.0.2" != userData.lastVersionSeen)
                {
                    Manager<GameStateManager>.Instance.OnVersionUpdated();
                    UpdateLastSeenVersion();
                }
            }

            cb(true);
        }

        /// <summary>
        /// Writes the literal "1.0.2" through a game-state transform; it must match the string
        /// compared in InitializeSkyCommand.
        /// </summary>
        private void UpdateLastSeenVersion()
        {
            var transformParams = new TransformApi.UpdateLastSeenVersionParams();
            transformParams.version = "1.0.2";
            Manager<GameStateManager>.Instance.DoTransform(TransformApi.UpdateLastSeenVersion, transformParams);
        }

        /// <summary>
        /// Waits one frame before running fn and then cb, so queued work never runs inside the
        /// caller's frame.
        /// </summary>
        private IEnumerator _QueueBootFunction(Action fn, Action cb)
        {
            yield return null;

            fn();

            if (cb != null)
            {
                cb();
            }
        }


        /// <summary>
        /// Runs on this behaviour, so StopAllCoroutines in Reboot cancels any queued function whose
        /// frame has not come yet.
        /// </summary>
        private void QueueBootFunction(Action fn, Action cb = null)
        {
            this.StartCoroutine(_QueueBootFunction(fn, cb));
        }

        /// <summary>
        /// Builds the local tuning cache, loads it from disk and hands its data to
        /// GameStateManager, all in one frame; _cachedTuningLoaded tells LoadTuning the cache is
        /// ready to compare.
        /// </summary>
        private IEnumerator LoadCachedTuning()
        {
            _cachedTuningLoaded = false;

            // Initialize TuningCache for un-encrypted tuning access after our Lib.Tuning dependency will be removed
            TuningCache.Instance.Init();

            StartEvent("PopulateTuningCache");
            TuningCache.Instance.PopulateLocalTuningCache();
            EndEvent("PopulateTuningCache");

            StartEvent("LoadCachedTuningFromDisk");
            TuningCache.Instance.LoadCachedTuningFromDisk();
            Manager<GameStateManager>.Instance.OnTuningLoaded(TuningCache.Instance.tuningData);
            
            _cachedTuningLoaded = true;

            EndEvent("LoadCachedTuningFromDisk");

            yield break;
        }

        /// <summary>
        /// Fetches the list of tuning sections, blocks for good on a force-upgrade response, then
        /// fetches only the sections that differ from the local cache. onLoadTuningComplete
        /// receives true on error, the opposite of the cb in InitializeSkyCommand.
        /// </summary>
        private IEnumerator LoadTuning(Action<bool> onLoadTuningComplete)
        {
            int iError = 0;
            JObject sections = null;

            ForceUpgradeData forceUpgrade = null;
            StartEvent("GetAllTuningData");
            yield return StartCoroutine(SkyApiSports.GetAllTuningData(true, delegate(int _iError, JObject _sections, ForceUpgradeData _forceUpgrade)
            {
                // EndEvent needs the matching entry in eventTicks and would throw without it.
                if (eventTicks.ContainsKey("GetAllTuningData"))
                {
                    EndEvent("GetAllTuningData");
                }

                iError = _iError;
                sections = _sections;

                forceUpgrade = _forceUpgrade;
            }));

            if (forceUpgrade != null)
            {
                // If something is going on here, it is likely an ApiError and we may not have initialized the ScreenManager yet
                // in order to show the message box.
                while (_waitOnInitializeScreenManger)
                {
                    yield return null;
                }

                // This loop never exits: after OK the upgrade link opens and one second later the
                // dialog is shown again, so onLoadTuningComplete is never called on this path.
                while (true)
                {
                    bool WaitForMessageBox = true;
                    MessageBoxConfig config = new MessageBoxConfig(
                        "Upgrade Required",
                        forceUpgrade.message,
                        MessageBoxConfig.ButtonConfig.Accept,
                        delegate(MessageBoxConfig.Button button) { WaitForMessageBox = false; }, "OK",
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        MessageBoxConfig.Size.Normal, true, true, true, "DialogUpgradeRequired");

                    EventManager.Raise(new ShowMessageBoxEvent(config));

                    while (WaitForMessageBox)
                    {
                        yield return null;
                    }

                    Application.OpenURL(forceUpgrade.link);
                    yield return new WaitForSeconds(1f);
                }
            }

            // iError is determined by the above call to GetAllTuningData
            if (iError != 0)
            {
                // On a fetch error the callback reports the error, so InitializeSkyCommand stops
                // waiting.
                onLoadTuningComplete.Invoke(true);
                yield break;
            }

            // Before loading any of the tuning or processing any of it, we need to make sure we are done loading our local cache
            while (!_cachedTuningLoaded)
            {
                yield return null;
            }

            // TuningComparer returns the names of sections to update; null or an empty list means
            // no request is made.
            List<string> updateSections = TuningComparer.Compare(TuningCache.Instance.tuningData, sections);

            if (updateSections != null && updateSections.Count > 0)
            {
                StartEvent("GetTuningData");
                yield return StartCoroutine(SkyApiSports.GetTuningData(true, updateSections, delegate(int _iError)
                {
                    iError = _iError;
                    if (eventTicks.ContainsKey("GetTuningData"))
                    {
                        EndEvent("GetTuningData");
                    }
                }));

                if (iError != 0)
                {
                    onLoadTuningComplete.Invoke(true);
                    yield break;
                }
            }

            // Both error paths above return early, so reaching this line reports false.
            onLoadTuningComplete.Invoke(iError != 0);
        }

        /// <summary>
        /// Set in Awake; read by Boot's total load time and by SessionTimeTicks.
        /// </summary>
        public static int StartTime;

        public static int SessionTimeTicks
        {
            get { return Environment.TickCount - StartTime; }
        }

        /// <summary>
        /// Only sets a flag and raises the event; the asset unload happens later in
        /// ReceivedMemoryWarningCoro.
        /// </summary>
        public void ReceivedMemoryWarning(string data)
        {
            Debug.LogWarning(string.Format("MainBootstrap - Received Memory Warning!"));
            DidReceiveMemoryWarning = true;
            EventManager.Raise(new ReceivedMemoryWarningEvent { Data = data });
        }

        bool DidReceiveMemoryWarning = false;
        /// <summary>
        /// Polls every five seconds, so assets are unloaded up to five seconds after a warning, and
        /// several warnings within one interval lead to a single unload.
        /// </summary>
        private IEnumerator ReceivedMemoryWarningCoro()
        {
            while (true)
            {
                while (!DidReceiveMemoryWarning)
                    yield return new WaitForSeconds(5.0f);

                Log("ReceivedMemoryWarningCoro called Resources.UnloadUnusedAssets();");

                // We will nuke the texture cache mostly to damage-control
                Resources.UnloadUnusedAssets();

                DidReceiveMemoryWarning = false;
            }
        }

        /// <summary>
        /// When IsUnsupportedDevice returns true, shows a dialog localized from the
        /// ERROR_UNSUPPORTED_DEVICE_TITLE and ERROR_UNSUPPORTED_DEVICE_MESSAGE keys in the Error
        /// Messages table and waits until it is accepted.
        /// </summary>
        private IEnumerator WaitOnUnsupportedDevices()
        {
            bool WaitOnUnsupportedDevices = IsUnsupportedDevice();

            if (WaitOnUnsupportedDevices)
            {
                const string ui = "ERROR_UNSUPPORTED_DEVICE";

                MessageBoxConfig config = new MessageBoxConfig(
                    LocalizationHelper.Localize(ui + "_TITLE", "Error Messages"),
                    LocalizationHelper.Localize(ui + "_MESSAGE", "Error Messages"),
                    MessageBoxConfig.ButtonConfig.Accept,
                    (button) => { WaitOnUnsupportedDevices = false; });

                EventManager.Raise(new ShowMessageBoxEvent(config));

                while (WaitOnUnsupportedDevices)
                {
                    yield return null;
                }
            }
        }

        private bool IsUnsupportedDevice()
        {
            return false;
        }
    }

}
