/*
 * Base component for every UI screen and overlay. PrepScreen runs from Awake unless it already ran
 * during preprocessing. It finds the canvas, strips the EventSystem and CanvasScaler, adds a
 * CanvasGroup, swaps in the main camera and hides the screen. It also derives default clip names
 * from the "Root_" object name and disables all Animators. The lifecycle then goes through Setup
 * and OnSetup, through PreTransitionIn, which enables Animators and broadcasts messages, and
 * through the _TransitionIn/_TransitionOut coroutines. SetSceneActiveState hides or shows the
 * screen through the CanvasGroup and the 3D objects root, and navigation helpers forward to
 * ScreenManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public class UIScreen : MonoBehaviour
{
    /// <summary>
    /// Raised for every screen at the start of PreTransitionIn, before its Animators are enabled.
    /// </summary>
    public static event Action<UIScreen> onPreTransitionInStart;

    /// <summary>
    /// These names are placeholders. The transition coroutines replace them with the per-screen
    /// clip names built in PrepScreen.
    /// </summary>
    public const string DEFAULT_TRANSITION_IN = "Default_In";
    public const string DEFAULT_TRANSITION_OUT = "Default_Out";
    /// <summary>
    /// When nonzero, FirstTimeInitialize applies this value as the canvas sorting order with
    /// overrideSorting on; zero leaves the canvas sorting untouched.
    /// </summary>
    public int sortOrder;
    /// <summary>
    /// A standalone screen is always treated as active by SetSceneActiveState and keeps its own
    /// world camera at runtime.
    /// </summary>
    public bool standAlone;

    [SerializeField]
    [HideInInspector]
    protected Canvas _canvas;
    [SerializeField]
    [HideInInspector]
    protected Animation _animationComp;

    // NOTE: Reference to Transform holding all screen's 3D objects, toggled
    // along with the screen's active state - remember to parent 3D objects
    // to this Transform in order for it to work
    [SerializeField]
    [HideInInspector]
    private Transform _threeDeeObjects;

    // Animations and Fade in/out
    [SerializeField]
    [HideInInspector]
    protected CanvasGroup _canvasGroup;
    [SerializeField]
    [HideInInspector]
    private UnityEngine.UI.GraphicRaycaster _canvasRaycaster;
    [HideInInspector]
    [SerializeField]
    public Scenes SceneType;
    [SerializeField]
    [HideInInspector]
    private string _defaultAnimationIn;
    [HideInInspector]
    [SerializeField]
    private string _defaultAnimationOut;

    /// <summary>
    /// Mirrors the last value applied by SetSceneActiveState, after the standalone override.
    /// </summary>
    [SerializeField]
    private bool _active;
    /// <summary>
    /// Serialized as true only when PrepScreen ran with isPreprocessing, so Awake can skip
    /// repeating that work.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool _preprocessed;
    private IModel _cachedModel;
    public bool AddToPreviousStack = true;

    /// <summary>
    /// This array is empty and is not serialized. ContainsScene therefore returns false, and the
    /// animator toggles apply to every scene type.
    /// </summary>
    private Scenes[] ExcludedAnimatorScenes = new Scenes[0];

    /// <summary>
    /// At runtime, PrepScreen removes objects with Object.Destroy. The destroy step is passed in so
    /// the same preparation can run with a different function while preprocessing.
    /// </summary>
    protected virtual void Awake()
    {
        if (!_preprocessed)
        {
            PrepScreen(UnityEngine.Object.Destroy, false);
        }
    }

    public void PrepScreen(Action<UnityEngine.Object> destroyFn, bool isPreprocessing)
    {
        EventSystem system = GetComponentInChildren<EventSystem>();
        // At runtime this screen must not contain an EventSystem; only preprocessing tolerates one
        // before it is removed.
        Debug.Assert(isPreprocessing || system == null, "Please remove EventSystem object from scene: " + gameObject.name);
        
        if (system != null)
        {
            destroyFn(system.gameObject);
        }

        _canvas = GetComponent<Canvas>();
        if (_canvas == null)
        {
            // When the root has no Canvas of its own, a descendant named "Canvas" is searched for
            // instead.
            Transform canvas = transform.FindChildBreathFirstSearch("Canvas");
            _canvas = canvas.GetComponent<Canvas>();
        }
        else
        {
            // ensure that standalone screens don't behave differently than regular screens
            UnityEngine.UI.CanvasScaler scaler = _canvas.GetComponent<UnityEngine.UI.CanvasScaler>();
            if (scaler != null)
            {
                destroyFn(scaler);
            }
        }

        Debug.Assert(_canvas != null, "Unable to find canvas component! - " + name);
        _canvasRaycaster = _canvas.GetComponent<UnityEngine.UI.GraphicRaycaster>();

        // SetSceneActiveState, called below, drives alpha and input through this group, so the
        // group must exist before that call.
        _canvasGroup = _canvas.gameObject.AddComponent<CanvasGroup>();

        _animationComp = GetComponent<Animation>();

        // The canvas camera is destroyed and replaced by Camera.main during preprocessing, or at
        // runtime for non-standalone screens. A standalone screen keeps its camera at runtime.
        if (_canvas.worldCamera != null && (isPreprocessing || !standAlone))
        {
            destroyFn(_canvas.worldCamera.gameObject);
            _canvas.worldCamera = Camera.main;
        }

        // If no "3DObjects" child exists, this stays null and Toggle3DObjects does nothing.
        _threeDeeObjects = transform.FindChild("3D" + "Objects");
        SetSceneActiveState(false);

        Debug.Assert(name.StartsWith("Root_"), "Invalid screen name! Structure must be \"Root_ScreenName\" " + name);
        string strippedName = name.Substring("Root_".Length);
        // Example: an object named "Root_Splash" gets the default clips "UI_Splash_In" and
        // "UI_Splash_Out".
        _defaultAnimationIn = string.Format("UI_{0}_In", strippedName);
        _defaultAnimationOut = string.Format("UI_{0}_Out", strippedName);

        // Animators stay off until PreTransitionIn calls TurnOnAnimatiors.
        Animator[] components = gameObject.GetComponentsInChildren<Animator>();
        foreach (Animator component in components)
        {
            component.enabled = false;
        }

        _preprocessed = isPreprocessing;
    }

    //This function is for hard coded setup information for tutorials that are jammed via level data
    public virtual void TutorialSetup(JObject setupData)
    {
    }

    // This method animates the screen in
    public virtual IEnumerator _TransitionIn(string clipName)
    {
        // While the bootstrap is restarting, the whole transition is skipped.
        if (!dalnevex.soccer.MainBootstrap.isRestarting)
        {
            if (clipName == DEFAULT_TRANSITION_IN)
            {
                clipName = _defaultAnimationIn;
            }

            if (_animationComp != null && _animationComp.GetClip(clipName) != null)
            {
                _animationComp.Play(clipName);

                float totalTime = 0f;
                // The wait ends when the clip stops or after its length plus 0.01 s, measured with
                // smoothDeltaTime, whichever comes first. Example: a 0.5 s clip holds the
                // coroutine for at most about 0.51 s, even if it loops. With no matching clip, the
                // coroutine ends at once.
                float maximumAnimateTime = _animationComp.GetClip(clipName).length + 0.01f;
                while (_animationComp.IsPlaying(clipName))
                {
                    totalTime = totalTime += Time.smoothDeltaTime;
                    if (totalTime >= maximumAnimateTime)
                    {
                        break;
                    }

                    yield return null;
                }
            } 
        }
    }

    public virtual IEnumerator _TransitionOut(string clipName, System.Action onFinishCB)
    {
        // While restarting, nothing runs here, including onFinishCB.
        if (!dalnevex.soccer.MainBootstrap.isRestarting)
        {
            if (clipName == DEFAULT_TRANSITION_OUT)
            {
                clipName = _defaultAnimationOut;
            }

            if (_animationComp != null && _animationComp.GetClip(clipName) != null)
            {
                _animationComp.Play(clipName);

                float totalTime = 0f;
                float maximumAnimateTime = _animationComp.GetClip(clipName).length + 0.01f;
                while (_animationComp.IsPlaying(clipName))
                {
                    totalTime = totalTime += Time.smoothDeltaTime;
                    if (totalTime >= maximumAnimateTime)
                    {
                        break;
                    }

                    yield return null;
                }
            }
            // The callback runs after the wait, or immediately when the screen has no matching
            // clip.
            if (onFinishCB != null)
            {
                onFinishCB();
            }
        }
    }

    public void SetSceneActiveState(bool isActive)
    {
        if (standAlone)
        {
            isActive = true;
        }

        Toggle3DObjects(isActive);

        // The screen's GameObject stays active when hidden. Zero alpha hides it, and turning off
        // interactable and blocksRaycasts keeps it from taking input.
        _canvasGroup.alpha = isActive ? 1f : 0f;
        _canvasGroup.interactable = isActive;
        _canvasGroup.blocksRaycasts = isActive;
        _active = isActive;
    }
    
    public virtual string GetSceneId()
    {
        return SceneType.ToString();
    }

    private string GetModelName(IModel model)
    {
        // The passed model wins over the cached one, and "NULL" is returned when neither exists.
        // The result is only used for log text.
        IModel cachedModel = (model != null) ? model : _cachedModel;
        return (cachedModel != null) ? cachedModel.Id : "NULL";
    }


    public virtual string GetDisplayName()
    {
        return SceneType.ToString();
    }

    public virtual bool GetLocalizeDisplayName()
    {
        return true;
    }

    public bool GetSceneActiveState()
    {
        return _active;
    }

    /// <summary>
    /// A direct cast of the cached model, so asking for the wrong model type throws.
    /// </summary>
    protected T GetCachedModel<T>() where T : IModel
    {
        return (T)_cachedModel;
    }

    /// <summary>
    /// Passing null reuses the previously cached model, and OnSetup is told so through its second
    /// argument. Example: Setup(p) calls OnSetup(p, false); a later Setup() calls OnSetup(p, true).
    /// </summary>
    public void Setup(IModel model = null)
    {
        if (model != null)
        {
            _cachedModel = model;
        }
        OnSetup(_cachedModel, model == null);
    }

    protected virtual void OnSetup(IModel model, bool cachedModel)
    {
        Debug.Log(string.Format("No implementation for {0}::OnSetup({1}, {2}) - defaulting to noop", GetDisplayName(), GetModelName(model), cachedModel.ToString()));
    }

    protected virtual void OnPreTransitionIn()
    {

    }
    
    //method is call when pre-transition in anim is setup
    public event System.Action StartTransitionnInEvent;

    /// <summary>
    /// Order matters: listeners of the static event run first, then Animators are enabled, and only
    /// then does OnPreTransitionIn reach every component on this object and its children.
    /// BroadcastMessage calls methods by name, so protected overrides are reached too.
    /// </summary>
    public void PreTransitionIn()
    {
        if (onPreTransitionInStart != null)
        {
            onPreTransitionInStart(this);
        }

        TurnOnAnimatiors();

        BroadcastMessage("OnPreTransitionIn", SendMessageOptions.DontRequireReceiver);
    }

    public void TransitionInComplete()
    {
        BroadcastMessage("OnTransitionInComplete", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void OnTransitionInComplete() { }

    public void PreTransitionOut()
    {
        BroadcastMessage("OnPreTransitionOut", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void OnPreTransitionOut() { }

    /// <summary>
    /// Linear search; an empty array gives false.
    /// </summary>
    private bool ContainsScene(Scenes[] scenes, Scenes scene)
    {
        foreach(Scenes s in scenes){
            if(s==scene)
            {
                return true;
            }
        }
        return false;
    }

    public void TurnOnAnimatiors()
    {
        if(!ContainsScene(ExcludedAnimatorScenes,SceneType))
        {
            Animator[] components = gameObject.GetComponentsInChildren<Animator>();
            foreach (Animator component in components)
            {
                component.enabled = true;
            }
        }
    }

   public void TurnOffAnimators()
   {
        if(!ContainsScene(ExcludedAnimatorScenes,SceneType))
        {
            Animator[] components = gameObject.GetComponentsInChildren<Animator>();
            foreach (Animator component in components)
            {
                component.enabled = false;
            }
        }
    }

    public virtual void OnTransitionOutComplete() { }
    public virtual void OnSceneBecameVisible() { }
    public virtual void OnSceneBecameInvisible() { }
    public virtual void OnPreviousScreenTransitionedOut() { }

    /// <summary>
    /// When sortOrder is nonzero, a callback passed with 0.1f sets the canvas sorting order and
    /// overrideSorting. The broadcast uses the default options, which require a receiver, and this
    /// component always provides one through OnFirstTimeInitialize.
    /// </summary>
    public void FirstTimeInitialize()
    {
        if (sortOrder != 0)
        {
            this.In(0.1f, () =>
            {
                _canvas.sortingOrder = sortOrder;
                _canvas.overrideSorting = true;
            });
        }
        BroadcastMessage("OnFirstTimeInitialize");
    }

    public virtual void OnFirstTimeInitialize() { }

    public virtual IEnumerator Initialize()
    {
        yield break;
    }

    /// <summary>
    /// Unlike the transition coroutines, this asserts that the Animation component exists and has
    /// the named clip.
    /// </summary>
    protected void PlayAnimation(string clipName)
    {
        Debug.Assert(_animationComp != null, string.Format("Animation reference is null! {0}", name));
        Debug.Assert(_animationComp.GetClip(clipName) != null, string.Format("Animation comp has no clip namedd {0}", clipName));
        _animationComp.Play(clipName);
    }

    /// <summary>
    /// The do-while yields at least one frame before checking IsPlaying. There is no timeout, so a
    /// clip that never stops keeps the coroutine running.
    /// </summary>
    protected IEnumerator _PlayAnimation(string clipName)
    {
        PlayAnimation(clipName);
        do
        {
            yield return null;
        } while (_animationComp.IsPlaying(clipName));
    }

    protected void PlayAudio(string audioEvent)
    {
        AudioController.Play(audioEvent);
    }

    private void Toggle3DObjects(bool active)
    {
        if (_threeDeeObjects != null)
        {
            _threeDeeObjects.gameObject.SetActive(active);
        }
    }

    protected void UpdateTopMenuHideList(bool addCurrentScene)
    {
        UpdateTopMenuHideList(SceneType, addCurrentScene);
    }

    /// <summary>
    /// Returns quietly when there is no ScreenManager, no top menu overlay, or no common overlay on
    /// it.
    /// </summary>
    protected void UpdateTopMenuHideList(Scenes scene, bool addCurrentScene)
    {
        if (ScreenManager.Instance == null)
        {
            return;
        }

        UIOverlay_TopMenu menuOverlay = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();

        if (menuOverlay != null)
        {
            ICommonOverlayVisibility overlay = menuOverlay.GetCommonOverlay();

            if (overlay != null)
            {
                menuOverlay.GetCommonOverlay().UpdateHideList(scene, addCurrentScene);
            }
        }
    }

    /// <summary>
    /// By default, the back button goes to the previous screen. OnBackButtonUndefined runs only
    /// when ScreenManager reports that this failed.
    /// </summary>
    public virtual void BackButtonSelected()
    {
        Debug.Log(string.Format("Back button not specified for screen {0}, defaulting to previous screen!", GetSceneId()));
        bool success = ScreenManager.Instance.TransitionToPreviousScreen();
        if (!success)
        {
            OnBackButtonUndefined();
        }
    }

    protected virtual void OnBackButtonUndefined()
    {
        Debug.LogError(string.Format("Back button pressed on {0}, but previous stack empty and no alternative behaviour defined!\nHistory:\n{1}",
                                     GetSceneId(), ScreenManager.Instance.GetUserNavigationString()));
    }

    /// <summary>
    /// With worldSpace true, the object keeps its world position while being moved under the
    /// canvas.
    /// </summary>
    public void ReparentGameObjectToCanvas(GameObject gameObject, bool worldSpace = true)
    {
        gameObject.transform.SetParent(_canvas.transform, worldSpace);
    }

    public void StartTranisitonInAnimationEvent()
    {
        if (StartTransitionnInEvent != null)
        {
            StartTransitionnInEvent();
        }
    }

    /// <summary>
    /// Compares case-insensitively against every Scenes value below Scenes.Count and shows the
    /// first match, for example "splash" matches Scenes.Splash, adding it to the previous-screen
    /// stack. An unmatched name does nothing.
    /// </summary>
    public virtual void ShowScreen(string screenName)
    {
        //iterate through all the scenes named
        for (int i = 0; i < (int)Scenes.Count; i++)
        {
            Scenes scene = (Scenes)i;
            if (scene.ToString().ToLower() == screenName.ToLower())
            {
                ScreenManager.Instance.ShowScreen(scene, DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);
                break;
            }
        }
    }

    public virtual void GoToSplash()
    {
        // Unlike the other helpers, this uses PreviousScreenBehaviour.Reset rather than Add.
        ScreenManager.Instance.ShowScreen(Scenes.Splash, DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Reset);
    }

    public virtual void GoToDailyTrophy()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_DailyTrophy>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);
    }
    public virtual void GoToRewardsList()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_RewardsList>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);
    }

    public void GoToStore()
    {
        ScreenManager.Instance.GoToStore(StoreIAPTabType.CardPacks);
    }

    public virtual void GotoLadderScreen()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        // ScreenManager hands the ladder screen to this callback, which builds its SetupParams
        // from the ICupViewModel interface and runs Setup on it.
        Action<UIScreen_Ladder> setupCB = delegate(UIScreen_Ladder screen)
        {
            UIScreen_Ladder.SetupParams setupParams = new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>());
            screen.Setup(setupParams);
        };
        screenManager.ShowScreen<UIScreen_Ladder>(UIScreen.DEFAULT_TRANSITION_IN,
                                                  UIScreen.DEFAULT_TRANSITION_OUT,
                                                  setupCB,
                                                  true,
                                                  false,
                                                  PreviousScreenBehaviour.Add
                                                  );
    }

    public virtual void GoToPlayMode()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_PlayMode>(DEFAULT_TRANSITION_IN,DEFAULT_TRANSITION_OUT,null,true,false,PreviousScreenBehaviour.Add);
    }

}

/// <summary>
/// Adds no members to UIOverlay.
/// </summary>
public class UIOverlay_Background : UIOverlay
{

}
