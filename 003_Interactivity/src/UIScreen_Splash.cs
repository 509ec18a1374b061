/*
 * Drives the splash screen: Awake subscribes to screen-load events and routes the back button to a
 * quit dialog, and OnDestroy unsubscribes again. When a screen load completes, the handler applies
 * the saved music and sound mute settings, may offer to skip the tutorial, and gives the top menu
 * its highest-priority store offer. Transition callbacks switch the background camera, start the
 * boot music, and on the first transition in send an analytics event and play a cheer. The Play
 * button may ask for push permissions before entering play mode. A confirmed tutorial skip swaps
 * two object lists one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dalnevex.soccer;
using dortelor.tech.ui;

/// <summary>
/// Splash screen UI controller.
/// 
/// The Play-Button is the main call-to-action, and brings the
/// user into play mode.
/// </summary>
public class UIScreen_Splash : UIScreen
{
    /// <summary>
    /// A stored 0 means muted. A missing key or any other value leaves the audio unchanged.
    /// </summary>
    private const string MUSIC_STATE_KEY = "MusicState";
    private const string SFX_STATE_KEY = "SFXState";

    [SerializeField]
    private BadgeIcon EventBadge;

    [SerializeField]
    private BadgeIcon TrophyBadge;

    [SerializeField]
    private List<GameObject> tutorialOffObjects;

    [SerializeField]
    private List<GameObject> tutorialOnObjects;

    [SerializeField]
    private BackButtonListener BBListener;

    /// <summary>
    /// Lets the analytics event and the cheer in OnPreTransitionIn run only on the first transition
    /// in. This class never resets it.
    /// </summary>
    private bool started;

    protected override void Awake()
    {
        EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
        BBListener.OnPressCallback = BackButtonListenerCallback;
        base.Awake();
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
    }

    void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
    {
        // Music is silenced by setting its category volume to zero, while sound effects use
        // MuteSound. Nothing here unmutes when the stored value is nonzero.
        if (PlayerPrefs.HasKey(MUSIC_STATE_KEY) && PlayerPrefs.GetInt(MUSIC_STATE_KEY) == 0)
        {
            AudioController.GetCategory("Music").Volume = 0.0f;
        }

        if (PlayerPrefs.HasKey(SFX_STATE_KEY) && PlayerPrefs.GetInt(SFX_STATE_KEY) == 0)
        {
            AudioController.MuteSound(true);
        }

        // The dialog appears only when the tuning flag is set and the tutorial flow is active. Yes
        // starts SkipTutorial, and No or Close does nothing.
        if (Manager<GameStateManager>.Instance.tuning.welcomeflow.ShowTutorialSkip &&
            TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
        {
            MessageBoxConfig config = new MessageBoxConfig(
                string.Empty,
                "Skip Tutorials?",
                MessageBoxConfig.ButtonConfig.YesNo,
                (MessageBoxConfig.Button button) =>
            {
                if (button == MessageBoxConfig.Button.Yes)
                {
                    StartCoroutine(SkipTutorial());
                }
            },
                string.Empty,
                "FE_YESBUTTON",
                "FE_NOBUTTON",
                string.Empty,
                string.Empty,
                string.Empty,
                MessageBoxConfig.Size.Normal,
                true,
                true,
                false,
                string.Empty,
                0,
                MessageBoxConfig.Button.Close
                );

            EventManager.Raise(new ShowMessageBoxEvent(config), null);
        }

		// This handler ignores evt and target, so it runs on every ScreenLoadComplete, not just
		// loads of this screen.
		UIOverlay_TopMenu ui = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();
		ui.SetStoreOfferManager (InterfaceInjector.GetInterface<ClientInterfaces.IStoreOfferModel>().GetHighestPriorityOffer());
    }

    IEnumerator SkipTutorial()
    {
        TutorialManagerBehaviour.Skip();
        TutorialManagerBehaviour.CancelTutorial();
               
        // The objects are toggled only at the end of the frame in which the skip and cancel calls
        // ran.
        yield return new WaitForEndOfFrame();

        int i = 0;
        // One loop walks the longer list and checks the bounds of each list. For example, with 3
        // off objects and 1 on object, i=0 toggles one object in each list, and i=1 and i=2 only
        // activate off objects.
        int iMax = Mathf.Max(tutorialOnObjects.Count, tutorialOffObjects.Count);
        while(i < iMax)
        {
            if(i < tutorialOffObjects.Count)
            {
                tutorialOffObjects[i].SetActive(true);
            }
            if(i < tutorialOnObjects.Count)
            {
                tutorialOnObjects[i].SetActive(false);
            }
            i++;
        }
    }

    #region Screen State Methods

    public override void OnSceneBecameVisible()
    {
        UIBackgroundCameraManagerBehaviour.Instance.UpdateVisibility(false);

        // Show pending match results or the daily trophy dialog
        if (!TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
        {
            // Three cases are possible. Match data with a defined reward class shows the waiting
            // results dialog, and missing match data shows the daily trophy dialog. Match data
            // whose reward class is Undefined shows nothing.
            ZendaTro.GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
            ZendaTro.MatchInputData matchInputData = gameStateProxy.GetDocument<ZendaTro.MatchInputData>();
            if (matchInputData != null)
            {
                if (matchInputData.rewardClass != ZendaTro.RewardGeneratorTuningData.RewardClass.Undefined)
                {
                    ModalDialogManager.Instance.ShowMatchResultsWaiting();
                }
            }
            else
            {
               ModalDialogManager.Instance.ShowDailyTrophyDialog();
            }
        }

        // Refresh badges
        UpdateBadges();
    }

    public override void OnSceneBecameInvisible()
    {
        // Enable the background camera again.
        UIBackgroundCameraManagerBehaviour.Instance.UpdateVisibility(true);
    }

    /// <summary>
    /// Go to the main screen.
    /// </summary>
    public void ToMainScreen()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_Main>(
            DEFAULT_TRANSITION_IN,
            DEFAULT_TRANSITION_OUT,
            (UIScreen_Main ScreenMain) => ScreenMain.Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Manage)),
            true,
            false,
            PreviousScreenBehaviour.Add
        );
    }

    public void BTN_Play_OnClick()
    {
        // Initialized is tested first, so Instance and its tuning are read only once the manager
        // is ready.
        if(Manager<GameStateManager>.Initialized &&
            Manager<GameStateManager>.Instance.tuning.clientdisplay.ShowPushNotificationPermissionPrompt)
            Analytics.RequestPushPermissions();

        GoToPlayMode();
    }

    protected override void OnPreTransitionIn()
    {
        // Boot music starts only if it isn't already playing, so coming back to this screen does
        // not restart it.
        if(!AudioController.IsPlaying("Boot"))
            AudioController.PlayMusic("Boot");

        if (!started)
        {
            if(!TutorialManagerBehaviour.IsTutorialSequenceFlowActive()) {
                string eventName = "client.adzone.SplashScreenMessageBoard";
                ZendaTro.Analytics.SendEventWithDefaults(eventName, 0);
            }

            started = true;
            AudioController.Play("SplashScreenCheer");
        }

        UIBackgroundCameraManagerBehaviour.Instance.OnPreTransitionIn();
        // The top menu overlay stays hidden while the splash screen transitions in.
        ScreenManager.Instance.HideOverlay<UIOverlay_TopMenu>(DEFAULT_TRANSITION_OUT, null);
        base.OnPreTransitionIn();
    }

    public override void OnPreTransitionOut()
    {
        // Prep background for transition out.
        UIBackgroundCameraManagerBehaviour.Instance.OnPreTransitionOut();
    }

    public override void OnTransitionInComplete()
    {
        // Once the screen is fully shown, it asks for a currency sync and starts the ambient dust
        // particles.
        EventManager.Raise(new SyncCurrencyEvent(), null);

        ToggleParticleSystem.Play("AmbientDust");
        base.OnTransitionInComplete();
    }

    #endregion

    #region UI Interactions 

    private void UpdateBadges()
    {
    }

    private bool BackButtonListenerCallback()
    {
        ModalDialogManager.Instance.ShowQuitGameDialog();
        return true;
    }

    #endregion

}
