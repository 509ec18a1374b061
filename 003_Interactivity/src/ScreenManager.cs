using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZendaTro;

/// <summary>
/// Holds the screens (UIScreen objects, one per Scenes value) and moves between them: one current
/// screen at a time, overlays on top of it, the back history and the global input switch. Screens
/// come from the loaded scenes and register through BindLoadedScreens by their SceneType. Asking
/// for a screen that is not loaded makes it the current screen without showing anything, so the
/// flow can still be followed.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public class ScreenInfo
    {
        public UIScreen Screen;

        public ScreenInfo(UIScreen screen)
        {
            Screen = screen;
        }

        public GameObject GetGameObject()
        {
            return Screen.gameObject;
        }
    }

    private static ScreenManager _instance = null;
    public static ScreenManager Instance { get { return _instance; } }
    public static bool Initialized { get { return _instance != null; } }

    public Camera UICamera;
    public Canvas BootCanvas;
    public Canvas CanvasRoot;
    public CanvasGroup CanvasRootGroup;

    public event Action<Scenes> OnSceneChange;
    public event Action OnSetupComplete;

    public Scenes CurrentScreen { get; private set; }
    public Scenes NextScene { get; private set; }
    public Scenes PreviousScene { get; private set; }
    public bool IsInTransition { get; private set; }
    public bool IsLoadingInProgress { get; private set; }

    private Dictionary<Scenes, ScreenInfo> _scenes = new Dictionary<Scenes, ScreenInfo>();
    private Dictionary<Type, Scenes> _sceneByType = new Dictionary<Type, Scenes>();
    private List<Scenes> _previousScreens = new List<Scenes>();
    private List<Scenes> _userNavigation = new List<Scenes>();
    private List<ICommonOverlayVisibility> _commonScreens = new List<ICommonOverlayVisibility>();
    private HashSet<Scenes> _notTracked = new HashSet<Scenes>();
    private bool _globalInputEnabled = true;

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Starts a boot: the boot scene is current, the history is empty and input is on.
    /// </summary>
    public void Init()
    {
        if (UICamera == null)
        {
            UICamera = Camera.main;
        }
        CurrentScreen = Scenes.Boot;
        NextScene = Scenes.None;
        PreviousScene = Scenes.None;
        IsInTransition = false;
        _previousScreens.Clear();
        _notTracked = new HashSet<Scenes>(SceneTracker.DoNoTrack);
        _globalInputEnabled = true;
    }

    /// <summary>
    /// Loads the scene of every screen (named after its Scenes value) and binds the screens found.
    /// </summary>
    public IEnumerator LoadMain(Action onComplete)
    {
        IsLoadingInProgress = true;
        for (Scenes scene = Scenes.Background; scene < Scenes.Count; scene++)
        {
            yield return Application.LoadLevelAdditiveAsync(scene.ToString());
        }
        yield return StartCoroutine(BindLoadedScreens(onComplete));
    }

    public IEnumerator LoadSandbox(string transition)
    {
        IsLoadingInProgress = true;
        yield return Application.LoadLevelAdditiveAsync("Sandbox");
        yield return StartCoroutine(BindLoadedScreens(null));
    }

    /// <summary>
    /// Registers every screen object present under its SceneType and lets each initialise; screens
    /// already registered are kept as they are.
    /// </summary>
    public IEnumerator BindLoadedScreens(Action onComplete)
    {
        IsLoadingInProgress = true;
        foreach (UIScreen screen in UnityEngine.Object.FindObjectsOfType<UIScreen>())
        {
            ScreenInfo info;
            if (_scenes.TryGetValue(screen.SceneType, out info) && info.Screen == screen)
            {
                continue;
            }
            _scenes[screen.SceneType] = new ScreenInfo(screen);
            _sceneByType[screen.GetType()] = screen.SceneType;
            screen.FirstTimeInitialize();
            yield return StartCoroutine(screen.Initialize());
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void SetupComplete()
    {
        IsLoadingInProgress = false;
        if (OnSetupComplete != null)
        {
            OnSetupComplete();
        }
    }

    /// <summary>
    /// Puts up what every screen is shown over (the background overlay) and hides the boot scene.
    /// </summary>
    public void ShowInitialScreen()
    {
        if (_scenes.ContainsKey(Scenes.Background))
        {
            ShowScreen(Scenes.Background, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, null, false, true, PreviousScreenBehaviour.NoAdd);
        }
        ShowBootScene(false);
    }

    public void ShowBootScene(bool show)
    {
        if (BootCanvas != null)
        {
            BootCanvas.enabled = show;
        }
    }

    /// <summary>
    /// Hides every screen and goes back to the boot scene; the screens stay bound for the next boot.
    /// </summary>
    public IEnumerator Reboot()
    {
        StopAllCoroutines();
        foreach (ScreenInfo info in _scenes.Values)
        {
            info.Screen.SetSceneActiveState(false);
        }
        _previousScreens.Clear();
        CurrentScreen = Scenes.Boot;
        NextScene = Scenes.None;
        IsInTransition = false;
        ShowBootScene(true);
        ToggleGlobalInput(true);
        yield return null;
    }

    #region Lookup

    public Dictionary<Scenes, ScreenInfo> GetScenes()
    {
        return _scenes;
    }

    /// <summary>
    /// The scene of a screen type: the one it registered under, or else the one named like the type
    /// (UIScreen_Store is Store, UI_Modal_Dialog is ModalDialog). Throws KeyNotFoundException when
    /// neither exists.
    /// </summary>
    public Scenes GetScene(Type screenType)
    {
        Scenes scene;
        if (_sceneByType.TryGetValue(screenType, out scene))
        {
            return scene;
        }
        string name = screenType.Name;
        foreach (string prefix in new string[] { "UIScreen_", "UIOverlay_", "UI_" })
        {
            if (name.StartsWith(prefix))
            {
                name = name.Substring(prefix.Length);
                break;
            }
        }
        if (Enum.TryParse<Scenes>(name, true, out scene) || Enum.TryParse<Scenes>(name.Replace("_", string.Empty), true, out scene))
        {
            return scene;
        }
        throw new KeyNotFoundException("No scene for screen type " + screenType.Name);
    }

    /// <summary>
    /// Throws KeyNotFoundException when the screen is not loaded.
    /// </summary>
    public T GetScreen<T>() where T : UIScreen
    {
        return (T)_scenes[GetScene(typeof(T))].Screen;
    }

    public UIScreen GetScreen(Scenes scene)
    {
        return _scenes[scene].Screen;
    }

    public bool GetIsSceneActive(Scenes scene)
    {
        ScreenInfo info;
        return _scenes.TryGetValue(scene, out info) && info.Screen.GetSceneActiveState();
    }

    public bool IsOverlay(Scenes scene)
    {
        ScreenInfo info;
        return _scenes.TryGetValue(scene, out info) && info.Screen is UIOverlay;
    }

    #endregion

    #region Showing and hiding

    public void ShowScreen<T>(string transitionIn, string transitionOut, Action<T> setupCB = null, bool blockInput = true,
        bool overlay = false, PreviousScreenBehaviour previousScreenBehaviour = PreviousScreenBehaviour.Add, Action onComplete = null,
        bool animateOut = true, bool doReplace = true, bool additiveTransition = false, bool addToHistoryStack = true) where T : UIScreen
    {
        Action<UIScreen> setup = null;
        if (setupCB != null)
        {
            setup = screen => setupCB((T)screen);
        }
        ShowScreen(GetScene(typeof(T)), transitionIn, transitionOut, setup, blockInput, overlay, previousScreenBehaviour,
            onComplete, animateOut, doReplace, additiveTransition, addToHistoryStack);
    }

    /// <summary>
    /// Shows a screen: the setup callback runs first, then the current screen transitions out
    /// (unless the new one is an overlay) and the new one in. previousScreenBehaviour says whether
    /// the screen left is added to the back history (Add), not (NoAdd), or the history is cleared
    /// (Reset). blockInput turns global input off during the transition; animateOut plays the out
    /// clip; doReplace hides the screen left; additiveTransition starts the in clip without waiting
    /// for the out clip. onComplete runs once the screen is in.
    /// </summary>
    public void ShowScreen(Scenes scene, string transitionIn = UIScreen.DEFAULT_TRANSITION_IN, string transitionOut = UIScreen.DEFAULT_TRANSITION_OUT,
        Action<UIScreen> setupCB = null, bool blockInput = true, bool overlay = false,
        PreviousScreenBehaviour previousScreenBehaviour = PreviousScreenBehaviour.Add, Action onComplete = null,
        bool animateOut = true, bool doReplace = true, bool additiveTransition = false, bool addToHistoryStack = true)
    {
        if (!addToHistoryStack && previousScreenBehaviour == PreviousScreenBehaviour.Add)
        {
            previousScreenBehaviour = PreviousScreenBehaviour.NoAdd;
        }

        ScreenInfo info;
        if (!_scenes.TryGetValue(scene, out info))
        {
            Debug.LogWarning("ScreenManager: screen " + scene + " is not loaded", "screens");
            ChangeCurrentScreen(scene, previousScreenBehaviour);
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        StartCoroutine(_ShowScreen(scene, info.Screen, transitionIn, transitionOut, setupCB, blockInput,
            overlay || info.Screen is UIOverlay, previousScreenBehaviour, onComplete, animateOut, doReplace, additiveTransition));
    }

    private IEnumerator _ShowScreen(Scenes scene, UIScreen screen, string transitionIn, string transitionOut, Action<UIScreen> setupCB,
        bool blockInput, bool overlay, PreviousScreenBehaviour previousScreenBehaviour, Action onComplete, bool animateOut, bool doReplace, bool additiveTransition)
    {
        while (IsInTransition)
        {
            yield return null;
        }
        IsInTransition = true;
        NextScene = scene;

        bool inputWasEnabled = _globalInputEnabled;
        if (blockInput)
        {
            ToggleGlobalInput(false);
        }

        if (setupCB != null)
        {
            setupCB(screen);
        }

        UIScreen previous = null;
        ScreenInfo previousInfo;
        if (!overlay && CurrentScreen != scene && _scenes.TryGetValue(CurrentScreen, out previousInfo))
        {
            previous = previousInfo.Screen;
        }

        Coroutine outTransition = null;
        if (previous != null)
        {
            previous.PreTransitionOut();
            if (animateOut)
            {
                outTransition = StartCoroutine(previous._TransitionOut(transitionOut, null));
                if (!additiveTransition)
                {
                    yield return outTransition;
                }
            }
        }

        if (!overlay)
        {
            ChangeCurrentScreen(scene, previousScreenBehaviour);
        }

        EventManager.Raise(new ScreenEvent.TransitionInStart() { id = scene, screen = screen });
        screen.SetSceneActiveState(true);
        screen.OnSceneBecameVisible();
        screen.PreTransitionIn();
        yield return StartCoroutine(screen._TransitionIn(transitionIn));
        screen.TransitionInComplete();
        EventManager.Raise(new ScreenEvent.TransitionInComplete() { id = scene, screen = screen });

        if (previous != null)
        {
            if (outTransition != null && additiveTransition)
            {
                yield return outTransition;
            }
            if (doReplace)
            {
                previous.SetSceneActiveState(false);
                previous.OnSceneBecameInvisible();
            }
            previous.TurnOffAnimators();
            previous.OnTransitionOutComplete();
            EventManager.Raise(new ScreenEvent.TransitionOutComplete() { id = previous.SceneType, screen = previous });
            screen.OnPreviousScreenTransitionedOut();
        }

        if (blockInput)
        {
            ToggleGlobalInput(inputWasEnabled);
        }
        NextScene = Scenes.None;
        IsInTransition = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Makes the scene current, records the screen left in the back history as asked, and tells the
    /// listeners and the common overlays.
    /// </summary>
    private void ChangeCurrentScreen(Scenes scene, PreviousScreenBehaviour previousScreenBehaviour)
    {
        switch (previousScreenBehaviour)
        {
            case PreviousScreenBehaviour.Add:
                if (CurrentScreen != scene && CurrentScreen != Scenes.None && !_notTracked.Contains(CurrentScreen))
                {
                    _previousScreens.Add(CurrentScreen);
                }
                break;
            case PreviousScreenBehaviour.Reset:
                _previousScreens.Clear();
                break;
        }

        PreviousScene = CurrentScreen;
        CurrentScreen = scene;
        _userNavigation.Add(scene);

        foreach (ICommonOverlayVisibility common in _commonScreens.ToArray())
        {
            common.SetVisible(scene);
        }
        if (OnSceneChange != null)
        {
            OnSceneChange(scene);
        }
    }

    public void HideOverlay<T>(string transitionOut, Action onComplete = null) where T : UIScreen
    {
        StartCoroutine(HideScreen(GetScene(typeof(T)), transitionOut, onComplete));
    }

    /// <summary>
    /// Transitions a shown screen out and hides it; the current screen stays as it is. onComplete
    /// runs in any case.
    /// </summary>
    public IEnumerator HideScreen(Scenes scene, string transitionOut, Action onComplete = null)
    {
        ScreenInfo info;
        if (_scenes.TryGetValue(scene, out info) && info.Screen.GetSceneActiveState())
        {
            UIScreen screen = info.Screen;
            screen.PreTransitionOut();
            yield return StartCoroutine(screen._TransitionOut(transitionOut, null));
            screen.SetSceneActiveState(false);
            screen.OnSceneBecameInvisible();
            screen.TurnOffAnimators();
            screen.OnTransitionOutComplete();
            EventManager.Raise(new ScreenEvent.TransitionOutComplete() { id = scene, screen = screen });
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    #endregion

    #region History

    /// <summary>
    /// Shows the screen on top of the back history and takes it off; false when the history is
    /// empty.
    /// </summary>
    public bool TransitionToPreviousScreen()
    {
        if (_previousScreens.Count == 0)
        {
            return false;
        }
        Scenes previous = _previousScreens[_previousScreens.Count - 1];
        _previousScreens.RemoveAt(_previousScreens.Count - 1);
        ShowScreen(previous, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.NoAdd);
        return true;
    }

    /// <summary>
    /// Shows the screen and drops the history back to where it was last left from.
    /// </summary>
    public void GoBackToScreen(Scenes scene)
    {
        int index = _previousScreens.LastIndexOf(scene);
        if (index >= 0)
        {
            _previousScreens.RemoveRange(index, _previousScreens.Count - index);
        }
        ShowScreen(scene, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.NoAdd);
    }

    public void ClearHistory()
    {
        _previousScreens.Clear();
    }

    public string GetPreviousScreensString()
    {
        return string.Join(" > ", _previousScreens.Select(s => s.ToString()).ToArray());
    }

    public string GetUserNavigationString()
    {
        return string.Join(" > ", _userNavigation.Select(s => s.ToString()).ToArray());
    }

    /// <summary>
    /// Scenes that are never added to the back history.
    /// </summary>
    public void RegisterForNotTracked(List<Scenes> scenes)
    {
        _notTracked.UnionWith(scenes);
    }

    /// <summary>
    /// The back button goes to the current screen, unless a transition runs or input is off.
    /// </summary>
    public void BackButtonSelected()
    {
        ScreenInfo info;
        if (!IsInTransition && _globalInputEnabled && _scenes.TryGetValue(CurrentScreen, out info))
        {
            info.Screen.BackButtonSelected();
        }
    }

    #endregion

    #region Input and overlays

    public void ToggleGlobalInput(bool inputEnabled)
    {
        _globalInputEnabled = inputEnabled;
        if (CanvasRootGroup != null)
        {
            CanvasRootGroup.interactable = inputEnabled;
            CanvasRootGroup.blocksRaycasts = inputEnabled;
        }
        EventManager.Raise(new ScreenEvent.ToggleGlobalInput(inputEnabled));
    }

    public bool IsGlobalInputEnabled()
    {
        return _globalInputEnabled;
    }

    /// <summary>
    /// Overlays that show or hide themselves when the current screen changes.
    /// </summary>
    public void RegisterCommonScreen(ICommonOverlayVisibility common)
    {
        _commonScreens.Add(common);
    }

    public void UnregisterCommonScreen(ICommonOverlayVisibility common)
    {
        _commonScreens.Remove(common);
    }

    public void SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType buttonType, UIOverlay_TopMenu.ButtonState buttonState)
    {
        if (_scenes.ContainsKey(Scenes.TopMenu))
        {
            GetScreen<UIOverlay_TopMenu>().SetButtonsState(buttonType, buttonState);
        }
    }

    public void ReparentGameObjectToTransitionHelperCanvas(GameObject gameObject, bool worldSpace)
    {
        GetScreen<UIOverlay_TransitionHelper>().ReparentGameObjectToCanvas(gameObject, worldSpace);
    }

    #endregion

    #region Navigation

    public void GoHome(bool resetHistory = false)
    {
        ShowScreen(Scenes.PlayMode, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, null, true, false,
            resetHistory ? PreviousScreenBehaviour.Reset : PreviousScreenBehaviour.Add);
    }

    public void GoToStore(StoreIAPTabType tabType)
    {
        Scenes from = CurrentScreen;
        ShowScreen<UIScreen_Store>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, screen =>
        {
            UIScreen_Store.SetupParams setupParams = new UIScreen_Store.SetupParams(from);
            setupParams.TabType = tabType;
            screen.Setup(setupParams);
        });
    }

    public void GoToCupMode()
    {
        ShowScreen<UIScreen_CupMode>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, screen =>
        {
            screen.Setup(new UIScreen_CupMode.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>()));
        });
    }

    public void GoToTournamentMode(ITournamentManager tournamentManager, PreviousScreenBehaviour previousScreenBehaviour = PreviousScreenBehaviour.Add)
    {
        ShowScreen<UIScreen_TournamentMode>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT,
            screen => screen.Setup(tournamentManager), true, false, previousScreenBehaviour);
    }

    public void GoToSelectedTournament(ITournamentManager tournamentManager, PreviousScreenBehaviour previousScreenBehaviour)
    {
        ShowScreen<UIScreen_TournamentMain>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT,
            screen => screen.Setup(tournamentManager), true, false, previousScreenBehaviour);
    }

    public void GoToSelectedTournamentRewards(ITournamentManager tournamentManager, bool addToPrevious)
    {
        ShowScreen<UIScreen_TournamentRewardsList>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT,
            screen => screen.Setup(new UIScreen_TournamentRewardsList.SetupParams(tournamentManager)), true, false,
            addToPrevious ? PreviousScreenBehaviour.Add : PreviousScreenBehaviour.NoAdd);
    }

    public void GoToLeaderboard(ITournamentManager tournamentManager)
    {
        ShowScreen<UIScreen_Leaderboard>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT,
            screen => screen.Setup(tournamentManager));
    }

    /// <summary>
    /// Shows the rewards queued in GeneralRewardManager.
    /// </summary>
    public void PresentGeneralRewards()
    {
        GeneralRewardManager.Instance.GoToGeneralRewardScreen();
    }

    /// <summary>
    /// Shows the given rewards. After them the game goes back to the screen they were shown from
    /// (returnToPrevious, and onReturn gets that screen) or on to the main screen.
    /// </summary>
    public void PresentGeneralRewards(List<GeneralReward> rewards, bool returnToPrevious = false, Action<UIScreen> onReturn = null)
    {
        Scenes from = CurrentScreen;
        ShowScreen<UIScreen_GeneralRewards>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, screen =>
        {
            UIScreen_GeneralRewards.SetupParams setupParams = new UIScreen_GeneralRewards.SetupParams();
            setupParams.Rewards.AddRange(rewards);
            setupParams.NextScreen = () =>
            {
                if (returnToPrevious)
                {
                    ShowScreen(from, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, onReturn, true, false, PreviousScreenBehaviour.NoAdd);
                }
                else
                {
                    ShowScreen<UIScreen_Main>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT);
                }
            };
            screen.Setup(setupParams);
        });
    }

    #endregion
}
