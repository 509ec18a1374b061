/*
 * Queues modal dialogs and shows them one at a time on the single UI_Modal_Dialog screen that
 * ScreenManager holds. Each Show method builds a SpawnDialogCallback that fills that shared screen
 * with text, decorators and buttons, and passes it to QueueDialog with a name. Nothing is drawn
 * until OpenNextDialog dequeues the entry, animates any previous content out and runs the
 * callback. The queue, the entry currently on screen and the back-button listener are shared
 * state. The listener is registered when the dialog screen opens and unregistered when the queue
 * runs dry, while a reboot event or PurgeDialogStack empties the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZendaTro;
using I2.Loc;

using ClientInterfaces;
using dalnevex.soccer;
using LocalizationManager = I2.Loc.LocalizationManager;
using Analytics = dalnevex.soccer.Analytics;

public class ModalDialogManager : MonoBehaviour {

    /// <summary>
    /// Stores nothing. Every read asks ScreenManager for the UI_Modal_Dialog screen, so it is null
    /// while that screen is not registered, and the empty setter discards any assigned value.
    /// </summary>
    private UI_Modal_Dialog _dialogScene
    {
        get { return ScreenManager.Instance.GetScreen<UI_Modal_Dialog>(); }
        set { }
    }

    /// <summary>
    /// Set in Awake, so Instance is null and Initialized is false until this component has woken. A
    /// second manager waking later would replace the first.
    /// </summary>
    private static ModalDialogManager _instance = null;
    public static ModalDialogManager Instance
    {
        get { return _instance; }
    }

    public static bool Initialized
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Passed as the trailing RegisterButton flag by the single-button dialogs (debug list, match
    /// results, no tournaments, download error), so one inspector setting covers all of them.
    /// </summary>
    [SerializeField] private bool singleButtonDialogCloseOnBack = true;

    /// <summary>
    /// Button prefabs cloned with Instantiate into the energy, gold, bucks and restart-cup dialogs.
    /// Each clone must carry a UnityEngine.UI.Button. The energy-style ones are also searched for
    /// named text children such as CostText and WaitTimeText.
    /// </summary>
    [SerializeField] private GameObject Energy_Wait_Button;
    [SerializeField] private GameObject Energy_Movie_Button;
    [SerializeField] private GameObject Energy_Refill_Button;
    [SerializeField] private GameObject Gold_OfferWall_Button;
    [SerializeField] private GameObject Bucks_Movie_Button;
    [SerializeField] private GameObject Dialog_Tut_CombiningPlayers;
    [SerializeField] private GameObject Dialog_Tut_Prefab;

    /// <summary>
    /// Prefabs like this one are handed to RegisterCustomDialog, which returns the spawned instance
    /// so its component can be configured.
    /// </summary>
    [SerializeField] private GameObject RatingsDialogPrefab;

    [SerializeField] private GameObject WaitingSpinnerDialogPrefab;

    [SerializeField] private GameObject StoreOfferPackDialogPrefab;

    [SerializeField] private GameObject TrophyRewardsDialogPrefab;
    [SerializeField] private GameObject EnergyPurchaseBonusDialogPrefab;

    /// <summary>
    /// A FIFO of pending entries despite its name. Priority requests rebuild it as a new Queue
    /// rather than pushing onto it.
    /// </summary>
    private Queue<QueuedDialog> _dialogStack;
    /// <summary>
    /// The entry whose SpawnCB last ran. It is cleared at the start of each OpenNextDialog pass and
    /// on reboot, and it is re-enqueued behind a priority request so it shows again afterwards.
    /// </summary>
    private QueuedDialog _activeDialog;
    /// <summary>
    /// Once either daily-trophy button sets this, ShowDailyTrophyDialog returns without queuing.
    /// Nothing in this class clears it, not even OnRebootEvent.
    /// </summary>
    private bool ShowDailyTrophyDialogLater;

    /// <summary>
    /// Runs when its entry reaches the front of the queue, not when it is queued. Values it reads
    /// are therefore read at display time.
    /// </summary>
    public delegate void SpawnDialogCallback(UI_Modal_Dialog dialog);

    /// <summary>
    /// The queue exists only from here on, so QueueDialog must not run before Awake. The GameObject
    /// must carry a BackButtonListener, otherwise GetComponent returns null and the assignment
    /// below throws.
    /// </summary>
    void Awake()
    {
        _instance = this;
        _dialogStack = new Queue<QueuedDialog>();
        _activeDialog = null;

        BackButtonListener listener = GetComponent<BackButtonListener>();
        listener.OnPressCallback = OnBackButtonPressed;
    }

    /// <summary>
    /// Forwards the back key to the dialog's DefaultButton while the screen is active. It returns
    /// true in every case, even when no button was clicked.
    /// </summary>
    bool OnBackButtonPressed()
    {
        var modalDialog = _dialogScene;
        if (modalDialog.IsActive() && modalDialog.DefaultButton != null)
        {
            modalDialog.DefaultButton.Click();
        }

        return true;
    }

    /// <summary>
    /// Handles collected in OnEnable so that OnDisable can remove each subscription.
    /// </summary>
    List<EventManager.EventListenerHandle> listeners = new List<EventManager.EventListenerHandle>();

    void OnEnable()
    {
        listeners.Add(EventManager.AddListener<RebootEvent>(OnRebootEvent));
        listeners.Add(EventManager.AddListener<dortelor.tech.ui.ShowMessageBoxEvent>(OnShowMessageBoxEvent));
    }

    /// <summary>
    /// A message box asked for anywhere is queued like any other dialog, named after its prefab.
    /// </summary>
    void OnShowMessageBoxEvent(dortelor.tech.ui.ShowMessageBoxEvent evt, object target)
    {
        // When the config names no prefab, the queue name falls back to "MessageBox". That name
        // also becomes part of the "UI.dialog." analytics event sent at display.
        QueueDialog(dialog => dialog.Setup(evt.config), string.IsNullOrEmpty(evt.config.prefabName) ? "MessageBox" : evt.config.prefabName);
    }

    void OnDisable()
    {
        foreach (var listener in listeners)
        {
            listener.Remove();
        }
    }

    /// <summary>
    /// Forgets every pending entry and the active one, but does not close the dialog screen itself.
    /// OpenNextDialog separately stops while MainBootstrap.isRestarting is set.
    /// </summary>
    void OnRebootEvent(RebootEvent evt, object target)
    {
        _dialogStack.Clear();
        _activeDialog = null;
        // Turns the 3DGUI layer back on for the UI camera when a ScreenManager exists. The & 31
        // keeps the shift in 0–31: layer 8 gives mask bit 256, and a missing layer, for which
        // NameToLayer returns -1, becomes bit 31.
        if (ScreenManager.Initialized)
            ScreenManager.Instance.UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("3DGUI") & 31);
    }

    /// <summary>
    /// Returns whatever ScreenManager holds at the moment, so callers can get null before the
    /// dialog screen is registered.
    /// </summary>
    public UI_Modal_Dialog GetDialog()
    {
        return _dialogScene;
    }

    /// <summary>
    /// Reports the screen's own active state, not whether anything is queued. QueueDialog uses it
    /// to decide whether to start OpenNextDialog right away.
    /// </summary>
    public bool IsDialogActive()
    {
        return GetDialog().IsActive();
    }

    private bool GetAreDialogsQueued()
    {
        return (_dialogStack.Count > 0);
    }

    /// <summary>
    /// Drops pending entries only. The dialog on screen and _activeDialog stay as they are.
    /// </summary>
    public void PurgeDialogStack()
    {
        _dialogStack.Clear();
    }

    private bool SafeToSpawnDialog()
    {
        return true;
    }

    #region ModalDialogManager.QueuedDialog
    /// <summary>
    /// Pairs a content builder with a name. The name feeds the "UI.dialog." analytics event and the
    /// duplicate check in ShowCharacterDownloadErrorDialog.
    /// </summary>
    private class QueuedDialog
    {
        public SpawnDialogCallback SpawnCB;
        public string Name;

        public QueuedDialog(SpawnDialogCallback cb, string name)
        {
            SpawnCB = cb;
            Name = name;
        }
    };
    #endregion

    /// <summary>
    /// Adds an entry. A priority request rebuilds the queue as the new entry, then the active one,
    /// then the old queue: with A showing and [B, C] waiting, priority P yields [P, A, B, C]. A
    /// non-priority request while a dialog is showing only enqueues, and the entry waits for a
    /// later NextDialog call.
    /// </summary>
    public void QueueDialog(SpawnDialogCallback spawnDialogCallback, string name, bool priority = false)
    {
        if (priority) 
        {
            Queue<QueuedDialog> prioTempQueue = new Queue<QueuedDialog>();

            prioTempQueue.Enqueue(new QueuedDialog(spawnDialogCallback, name));

            // move the active dialog to the top of the queue again
            if (_activeDialog!=null)
            {
                // Because the active entry is requeued, its SpawnCB runs again from scratch when
                // it comes back to the front, rebuilding its buttons and text.
                prioTempQueue.Enqueue(_activeDialog);
            }

            while (_dialogStack.Count > 0)
            {
                prioTempQueue.Enqueue(_dialogStack.Dequeue());
            }

            // this new queue is the stack
            _dialogStack = prioTempQueue;
        }
        else
        {
            // add the new dialog to the end of the queue
            _dialogStack.Enqueue(new QueuedDialog(spawnDialogCallback, name));
        }

        // When the screen is idle, the coroutine shows the front entry at once; for a priority
        // request that is the new entry. Otherwise a priority request force-closes the current
        // content, whose entry already sits behind it in the queue.
        if (!IsDialogActive())
        {
            NextDialog();
        }
        else if (priority)
        {
            // if the current dialog is not a priority, force it closed. it will resume once the queue is left clear
            _dialogScene.ForceClose();
        }
    }

    /// <summary>
    /// Each call starts a separate OpenNextDialog coroutine on this component. Like any Unity
    /// coroutine, it stops if this GameObject is deactivated.
    /// </summary>
    public void NextDialog()
    {
        StartCoroutine(OpenNextDialog());
    }

    #region ModalDialogManager.ModalDialogObject

    /// <summary>
    /// Carries no data. Every Show method returns null typed as this class, and ShowDebugDialog's
    /// reflection filters methods on this return type.
    /// </summary>
    public class ModalDialogObject 
    {
        public  ModalDialogObject() {}
    }

    #endregion
    // overall coroutine scheduler for sequencing dialog windows.
    IEnumerator OpenNextDialog()
    {
        // when we nuke everything, all our stuff destorys. then
        // pressing buttons on our stuff later errors out. so we
        // must stop here.
        while (MainBootstrap.isRestarting)
        {
            // Leaves the coroutine at once while a restart is in progress, so neither the queue
            // nor the screen is touched.
            yield break;
        }

        // With no dialog screen registered, nothing happens and the queue keeps its entries.
        // Otherwise any transition still playing finishes before the front entry is handled.
        if (_dialogScene != null)
        {
            while (_dialogScene.animation.isPlaying)
            {
                yield return null;
            }

            // Cleared before dequeuing, so no entry counts as active while the old content
            // animates out.
            _activeDialog = null;

            // check if anything is queued up to be displayed
            if (_dialogStack.Count > 0)
            {
                bool doTransitionAnims = true;

                QueuedDialog nextDlg = _dialogStack.Dequeue();
                // The event name is the queue name with a prefix, for example
                // "UI.dialog.DialogGold" for ShowGoldDialog. It is sent when the entry is
                // dequeued, not when it was queued.
                string eventName = "UI.dialog." + nextDlg.Name;
                Analytics.SendEventWithDefaults(eventName);

                // will open itself up first, then have the spawn functions placed in its middle
                if (!IsDialogActive())
                {
                    // A closed screen is opened with its Default_In transition, and the back
                    // listener is registered in the show callback. The manual out and in clips are
                    // then skipped because there is no old content to replace.
                    ScreenManager.Instance.ShowScreen<UI_Modal_Dialog>("Default_In", "Default_Out",
                        (Dialog) =>
                        {
                            BackButtonListener listener = GetComponent<BackButtonListener>();
                            BackButtonManager.Instance.RegisterListener(listener);
                        });
                    doTransitionAnims = false;
                }

                // The screen is already open with earlier content: play that content out and wait
                // for the clip to end before the spawn callback replaces it.
                if (doTransitionAnims)
                {
                    _dialogScene.OnPreTransitionOut();
                    _dialogScene.animation.Stop();
                    _dialogScene.animation.Play("UI_ModalDialog_Out");

                    while (_dialogScene.animation.isPlaying)
                    {
                        yield return null;
                    }

                    _dialogScene.OnTransitionOutComplete();
                }

                // spawn the modal dialog objects
                nextDlg.SpawnCB(_dialogScene);
                // Marked active only after its callback has filled the screen. A priority request
                // arriving from now on re-queues this entry behind itself.
                _activeDialog = nextDlg;

                // display the generic dialog winder
                if (doTransitionAnims)
                {
                    // Plays the new content in and waits for the clip, so the screen has settled
                    // when the transition-in hook runs.
                    _dialogScene.OnPreTransitionInHelper();
                    _dialogScene.animation.Play("UI_ModalDialog_In");

                    while (_dialogScene.animation.isPlaying)
                    {
                        yield return null;
                    }

                    _dialogScene.OnTransitionInComplete();
                }
            }
            // nothing was queued, close off the dialog window
            else
            {

                // The queue is empty, so the overlay is hidden with Default_Out and the back
                // listener registered when the screen opened is unregistered.
                ScreenManager.Instance.HideOverlay<UI_Modal_Dialog>("Default_Out", () =>
                    {
                        BackButtonListener listener = GetComponent<BackButtonListener>();
                        BackButtonManager.Instance.UnregisterListener(listener);
                    });
            }
        }
    }


    // generate a list of available dialogs - make sure to keep that up to date.
    public ModalDialogObject ShowDebugDialog()
    {
        // Public instance methods declared on this class that return ModalDialogObject become
        // buttons. A new Show method appears in the list only if it keeps that return type.
        const BindingFlags methodBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;


        var methods = typeof(ModalDialogManager)
            .GetMethods(methodBindingFlags)
            .Where((mi) => mi.ReturnType == typeof(ModalDialogObject))
            .ToList();
        // The list of methods is gathered when ShowDebugDialog is called, and the buttons are
        // built from it at display time.
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog dailyTrophyDialog)
        {
            dailyTrophyDialog.Setup("Modal Dialog Debug", string.Empty, null);

            foreach (var method in methods)
            {
                // Skips itself so the list does not contain a button that reopens it.
                if (method.Name == "ShowDebugDialog")
                {
                    continue;
                }

                string methodName = method.Name;
                dailyTrophyDialog.RegisterButton(methodName, UI_Modal_Dialog.ButtonAlign.AlignGrid, delegate()
                {
                    // Looks the method up again by its name and invokes it on Instance with no
                    // arguments.
                    var newMethod = typeof(ModalDialogManager).GetMethod(methodName);
                    newMethod.Invoke(ModalDialogManager.Instance, null);
                }, null, UI_Modal_Dialog.DEFAULT_BUTTON_DELAY, null, singleButtonDialogCloseOnBack);
            }
        };

        QueueDialog(dlgCB, "DialogDebug");

        return null;
    }

    /// <summary>
    /// Confirms restarting a cup or starting a new one. sender picks the texts and where a
    /// successful restart navigates; any Scenes value other than Ladder and CupMode leaves the
    /// title, description and button label empty.
    /// </summary>
    public ModalDialogObject ShowRestartCupDialog(Scenes sender, ICupViewModel cupViewModel, string cupKey)
    {
        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog restartCupDialog)
        {
            string dialogTitle = string.Empty;
            string dialogDescription = string.Empty;
            string restartButtonText = string.Empty;
            switch (sender)
            {
                case Scenes.Ladder:
                    dialogTitle = LocalizationHelper.Localize("FE_CUP_POPUP_RESTART_TITLE", "Cups Menus");
                    dialogDescription = LocalizationHelper.Localize("FE_CUP_POPUP_RESTART_TEXT", "Cups Menus");
                    restartButtonText = LocalizationHelper.Localize("FE_CUP_POPUP_BUTTON_RESTART", "Cups Menus");
                    break;

                case Scenes.CupMode:
                    dialogTitle = LocalizationHelper.Localize("FE_CUP_POPUP_NEWCUP_TITLE", "Cups Menus");

                    // The [x] placeholder is filled with the title of the cup that the view model
                    // reports through GetCurrentCupKey.
                    string[] replacement = { cupViewModel.GetCupData(cupViewModel.GetCurrentCupKey()).Data.Title };
                    dialogDescription = LocalizationHelper.Localize("FE_CUP_POPUP_NEWCUP_TEXT", "Cups Menus");
                    dialogDescription = dialogDescription.Replace("[x]", replacement[0]);
                    restartButtonText = LocalizationHelper.Localize("FE_CUP_POPUP_BUTTON_NEWCUP", "Cups Menus");
                    break;
            }

            restartCupDialog.Setup(dialogTitle, dialogDescription, null);

            // The restart button is a clone of the energy refill prefab, used for its "TextMeshPro
            // Text" label and its CostText child.
            GameObject btnGo = Instantiate(Energy_Refill_Button) as GameObject;
            TMPro.TextMeshProUGUI buttonDisplay = btnGo.FindChildByName("TextMeshPro Text").gameObject.GetComponent<TMPro.TextMeshProUGUI>();
            buttonDisplay.text = restartButtonText;
            TMPro.TextMeshProUGUI costDisplay = btnGo.FindChildByName("CostText").gameObject.GetComponent<TMPro.TextMeshProUGUI>();
            // Shows the Premium price. The shown cost stays 0 when the restart cost has no
            // currency dictionary or no Premium entry.
            int cupCost = 0;
            if (cupViewModel.GetRestartCost().currencyCost != null)
            {
                CurrencyDict restartCost = cupViewModel.GetRestartCost().currencyCost;
                if (restartCost.ContainsKey(CurrencyType.Premium))
                {
                    cupCost = restartCost[CurrencyType.Premium];
                }
            }
            costDisplay.text = cupCost.ToString();

            restartCupDialog.RegisterButton(
            btnGo.GetComponent<UnityEngine.UI.Button>(),
            UI_Modal_Dialog.ButtonAlign.AlignVertical,
            delegate ()
            {
                // RestartCup decides the outcome. On true, currency is resynced and navigation
                // goes to the other view: from CupMode to the ladder for cupKey, from Ladder to
                // cup mode. On false, ShowGoldDialog queues the not-enough-gold dialog.
                if ( cupViewModel.RestartCup(cupKey) )
                {
                    EventManager.Raise(new SyncCurrencyEvent());
                    switch (sender)
                    {
                        case Scenes.CupMode:
                            ScreenManager.Instance.ShowScreen<UIScreen_Ladder>("Default_In", "Default_Out", 
                                (screen) => { screen.Setup(new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>()) { CupKey = cupKey }); } );
                            break;

                        case Scenes.Ladder:
                            ScreenManager.Instance.GoToCupMode();
                            break;
                    }
                }
                else
                {
                    ShowGoldDialog();
                }
            }
            );

            // Cancel has no action of its own. It plays the NO sound and passes true as the
            // trailing flag.
            restartCupDialog.RegisterButton(
            LocalizationHelper.Localize("FE_CUP_POPUP_BUTTON_CANCEL", "Cups Menus"),
            UI_Modal_Dialog.ButtonAlign.AlignVertical,
                delegate()
                {
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                UI_Modal_Dialog.ButtonSound_NO,
                true
            );
        };

        QueueDialog(dlgCB, "DialogRestartCup");

        return null;
    }

    /// <summary>
    /// Out-of-energy dialog with three buttons: pay Premium for a refill, watch a rewarded video,
    /// or wait for the next recharge. The refill key built below is shared by the price lookup and
    /// the purchase transform.
    /// </summary>
    public ModalDialogObject ShowEnergyDialog( EnergyType energyType=EnergyType.GameEnergy )
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog energyDialog)
        {
            energyDialog.Setup(LocalizationHelper.Localize("OutOfEnergy_Popup_Title", "Message Boxes"),
                                LocalizationHelper.Localize("OutOfEnergy_Popup_Description", "Message Boxes"), null);

            GameObject btnGo = Instantiate(Energy_Refill_Button) as GameObject;
            // update the stored results before we drop it in.
            TMPro.TextMeshProUGUI buttonDisplay = btnGo.FindChildByName("CostText").gameObject.GetComponent<TMPro.TextMeshProUGUI>();
            // The store key is the enum name plus "_Refill", for example EnergyType.GameEnergy gives
            // "GameEnergy_Refill". The StoreItems indexer below throws if that key or its Premium price
            // is missing.
            string energyTypeKey = energyType.ToString() + "_Refill";
            // For debugging
            Debug.LogWarning("Looking for key " + energyTypeKey);
            // Every store key is logged as a warning each time this dialog is displayed.
            foreach(string key in Manager<GameStateManager>.Instance.tuning.prices.EnergyStore.StoreItems.Keys)
            {
                Debug.LogWarning("availableKey: "+key);
            }

            // GameState Manager is the only allowed direct accessor of tuning data.
            buttonDisplay.text = (Manager<GameStateManager>.Instance.tuning.prices.EnergyStore.StoreItems[energyTypeKey].Price[CurrencyType.Premium]).ToString();

            // Only GameEnergy gets the game battery decorator; every other energy type uses the
            // event one.
            if (energyType == EnergyType.GameEnergy)
            {
                energyDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_Battery_Game);
            }
            else
            {
                energyDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_Battery_Event);
            }
            energyDialog.RegisterButton(
                btnGo.GetComponent<UnityEngine.UI.Button>(),
                UI_Modal_Dialog.ButtonAlign.AlignVertical,
                delegate()
                {
                    GameStateManager gsm = Manager<GameStateManager>.Instance;
                                         
                    TransformApi.PurchaseEnergyParams purchaseEnergyParams =
                        new TransformApi.PurchaseEnergyParams();
                    purchaseEnergyParams.type = energyType;
                    purchaseEnergyParams.energyChangeType = energyTypeKey;
                    // The purchase runs as a GameStateManager transform. Its bool result decides
                    // between presenting a reward and queuing the gold dialog.
                    bool success = gsm.DoTransformWithResult<bool, TransformApi.PurchaseEnergyParams>(
                        TransformApi.PurchaseEnergy,
                        purchaseEnergyParams);
                    
                    if (success)
                    {
                        // The reward presented is the energy type's maximum from tuning, whatever
                        // the current level. For example, a maximum of 10 always presents 10.
                        GeneralReward reward = new GeneralReward();
                        reward.Energy = new Dictionary<EnergyType, int>();                        
                        reward.Energy.Add(energyType, gsm.GetGameStateProxy(TeamType.User).user.GetEnergyByType(energyType).GetEnergyMaxValue(gsm.tuning));

                        Scenes curScreen = ScreenManager.Instance.CurrentScreen;

                        EventManager.Raise(new SyncCurrencyEvent());
                        ScreenManager.Instance.PresentGeneralRewards(new List<GeneralReward>(){reward});
                    }
                    else
                    {
                        ShowGoldDialog();
                    }
                }
            );

            // if gold isn't available - we need a second way to get energy - watch a video!
            GameObject vidGo = Instantiate(Energy_Movie_Button) as GameObject;
            energyDialog.RegisterButton(
                vidGo.GetComponent<UnityEngine.UI.Button>(),
                UI_Modal_Dialog.ButtonAlign.AlignVertical,
                delegate()
                {
                    // The video placement depends on the type: "Energy" for game energy and
                    // "EventEnergy" for any other type.
                    if (energyType == EnergyType.GameEnergy)
                    {
                        RewardedVideoManager.Instance.ShowVideo("Energy");
                    }
                    else
                    {
                        RewardedVideoManager.Instance.ShowVideo("EventEnergy");
                    }

                    UIOverlay_TopMenu topMenu = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();
                    UIOverlay_TopMenu energyMenu = topMenu.GetComponent<UIOverlay_TopMenu>();
                    // The bar is tested with Unity's object truth check before the recharge effect
                    // plays on it.
                    if (energyMenu.GetEnergyBar(energyType))
                    {
                        energyMenu.GetEnergyBar(energyType).DoPipRechargeEffect();
                    }
                }
            );

            GameObject waitGo = Instantiate(Energy_Wait_Button) as GameObject;
            energyDialog.RegisterButton(
                waitGo.GetComponent<UnityEngine.UI.Button>(),
                UI_Modal_Dialog.ButtonAlign.AlignVertical,
                delegate()
                {
                    // Uses energyDialog.name, the Unity object name. The event therefore differs
                    // from the "UI.dialog.DialogEnergy" event sent at display.
                    string eventName = "UI.dialog." + energyDialog.name + ".declined";
                    Analytics.SendEventWithDefaults(eventName);

                    InterstitialManager.Instance.RequestInterstitial();
                },
                delegate()
                {
                    // This second delegate checks the recharge timer and force-closes the dialog
                    // once the time until the next recharge is zero or less. The 1f passed here
                    // sits in the slot that other calls fill with DEFAULT_BUTTON_DELAY.
                    GameStateManager gsm = Manager<GameStateManager>.Instance;
                    EnergyData energyData = gsm.GetGameStateProxy(TeamType.User).user.GetEnergyByType(energyType);
                    CurrentEnergyData currentEnergyData = energyData.GetCurrentEnergyData(gsm.tuning);
                    TimeSpan timeRemaining = currentEnergyData.timeUntilNextRecharge;
                    if (timeRemaining.TotalMilliseconds <= 0)
                    {
                        energyDialog.ForceClose();
                    }

                },
                1f,
                null,
                true
            );

            // The wait button's WaitTimeText is handed to the matching energy display, which
            // begins updating it. Any other energy type leaves that text as the prefab set it.
            if (energyType == EnergyType.GameEnergy)
            {
                TMPro.TextMeshProUGUI timeText = waitGo.FindChildByName("WaitTimeText").gameObject.GetComponent<TMPro.TextMeshProUGUI>();
                energyDialog.gameEnergy.timeRemainingText = timeText;
                energyDialog.gameEnergy.BeginUpdate();
            }
            else if (energyType == EnergyType.EventEnergy)
            {
                TMPro.TextMeshProUGUI timeText = waitGo.FindChildByName("WaitTimeText").gameObject.GetComponent<TMPro.TextMeshProUGUI>();
                energyDialog.eventEnergy.timeRemainingText = timeText;
                energyDialog.eventEnergy.BeginUpdate();
            }

        };

        QueueDialog(dlgCB, "DialogEnergy");

        return null;
    }

    public ModalDialogObject ShowDailyTrophyDialog()
    {
        // After either button has been pressed once, later calls return null without checking the
        // trophy state.
        if (ShowDailyTrophyDialogLater == true) return null;

        // check the trophy state, to see if its truly complete
        DailyTrophyState trophyState =
            Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();
        // Nothing is queued unless the user's DailyTrophyState document exists and reports
        // complete.
        if (trophyState == null || !trophyState.IsComplete()) return null;

        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog dailyTrophyDialog)
        {
            dailyTrophyDialog.Setup(LocalizationHelper.Localize("DailyTrophyComplete_Title", "Message Boxes"),
                LocalizationHelper.Localize("DailyTrophyComplete_Description", "Message Boxes"), null);

            dailyTrophyDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_Trophy);

            dailyTrophyDialog.RegisterButton(LocalizationHelper.Localize("DailyTrophyComplete_Button_Trophy", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                ScreenManager.Instance.GetScreen<UIScreen_Main>().Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.DailyTrophy));
                ScreenManager.Instance.ShowScreen<UIScreen_DailyTrophy>("Default_In", "Default_Out", delegate(UIScreen_DailyTrophy ScreenDailyTrophy)
                {
                });

                // Both buttons set the flag, so once either is pressed, later calls queue nothing
                // for the rest of this manager's life.
                ShowDailyTrophyDialogLater = true;
            },
            null,
            UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                    UI_Modal_Dialog.ButtonSound_YES);

            dailyTrophyDialog.RegisterButton(LocalizationHelper.Localize("DailyTrophyComplete_Button_No", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                // keep the trophy window for next launch!
                ShowDailyTrophyDialogLater = true;
    
            },
            null,
            UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                    UI_Modal_Dialog.ButtonSound_NO,
                    true);
        };

        QueueDialog(dlgCB, "DialogDailyTrophy");

        // TrophyCompleteEvent is raised as soon as the dialog is queued, before it is displayed
        // and whether or not the user sees it yet.
        EventManager.Raise(new TrophyCompleteEvent());
        return null;
    }

    /// <summary>
    /// Not-enough-Premium dialog, also queued after a failed energy refill or cup restart. The
    /// store button switches tabs in place when the store is already the current screen and
    /// otherwise navigates there.
    /// </summary>
    public ModalDialogObject ShowGoldDialog() 
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog goldDialog)
        {
            goldDialog.Setup(LocalizationHelper.Localize("NotEnoughGold_Title", "Message Boxes"),
                               LocalizationHelper.Localize("NotEnoughGold_Description", "Message Boxes"), null);

            goldDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_Gold);
            goldDialog.RegisterButton(LocalizationHelper.Localize("NotEnoughGold_Button_GetMoreGold", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                if (ScreenManager.Instance.CurrentScreen == Scenes.Store)
                {
                    ScreenManager.Instance.GetScreen<UIScreen_Store>().SetActiveTab(StoreIAPTabType.PremiumCurrency, true);
                }
                else
                {
                    ScreenManager.Instance.GoToStore(StoreIAPTabType.PremiumCurrency);
                }
            });

            // The offer wall button is a clone of its prefab and opens the offer wall when
            // clicked.
            GameObject offerGo = Instantiate(Gold_OfferWall_Button) as GameObject;
            goldDialog.RegisterButton(offerGo.GetComponent<UnityEngine.UI.Button>(), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                OfferWallManager.Instance.ShowOfferWall();
            });

            // Decline has an empty action and passes true as the trailing flag.
            goldDialog.RegisterButton(LocalizationHelper.Localize("NotEnoughGold_Button_No", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
            },
            null,
            UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                        null,
                        true);
        };

        QueueDialog(dlgCB, "DialogGold");

        return null;
    }

    /// <summary>
    /// Same layout as the gold dialog, but for the secondary currency. The movie button plays the
    /// "Standard" rewarded video placement instead of opening an offer wall.
    /// </summary>
    public ModalDialogObject ShowBucksDialog() 
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog goldDialog)
        {
            goldDialog.Setup(LocalizationHelper.Localize("NotEnoughBucks_Title", "Message Boxes"),
                               LocalizationHelper.Localize("NotEnoughBucks_Description", "Message Boxes"), null);

            goldDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_Bucks);
            goldDialog.RegisterButton(LocalizationHelper.Localize("NotEnoughBucks_Button_GetMoreBucks", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                if (ScreenManager.Instance.CurrentScreen == Scenes.Store)
                {
                    ScreenManager.Instance.GetScreen<UIScreen_Store>().SetActiveTab(StoreIAPTabType.SecondaryCurrency, true);
                }
                else
                {
                    ScreenManager.Instance.GoToStore(StoreIAPTabType.SecondaryCurrency);
                }
            });

            GameObject movieGo = Instantiate(Bucks_Movie_Button) as GameObject;
            goldDialog.RegisterButton(movieGo.GetComponent<UnityEngine.UI.Button>(), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                RewardedVideoManager.Instance.ShowVideo("Standard");
            });

            goldDialog.RegisterButton(LocalizationHelper.Localize("NotEnoughBucks_Button_No", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
            },
            null,
            UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                        null,
                        true);
        };

        QueueDialog(dlgCB, "DialogBucks");

        return null;
    }

    /// <summary>
    /// Both callbacks are optional and are skipped when null. The yes path runs onYes and then
    /// opens UIScreen_PlayerInfo; the no path runs onNo only.
    /// </summary>
    public ModalDialogObject ShowCardLimitExceededDialog(Action onYes=null, Action onNo=null)
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog overCardLimitDialog)
        {
            overCardLimitDialog.Setup(LocalizationHelper.Localize("Inventory_CardLimitReached_Title", "Message Boxes"),
                                        LocalizationHelper.Localize("Inventory_CardLimitReached_Description", "Message Boxes"), null);

            overCardLimitDialog.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_None);
            overCardLimitDialog.RegisterButton(LocalizationHelper.Localize("Inventory_CardLimitReached_Button_Boost", "Message Boxes"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
            {
                if (onYes != null)
                {
                    onYes();
                }

                // Open the player upgrade screen, so we can upgrade our player.
                ScreenManager.Instance.ShowScreen<UIScreen_PlayerInfo>("Default_In", "Default_Out");
            },
            null,
            UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
            UI_Modal_Dialog.ButtonSound_YES
            );

            overCardLimitDialog.RegisterButton(LocalizationHelper.Localize("Inventory_CardLimitReached_Button_No", "Message Boxes"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
                {
                    if (onNo != null)
                    {
                        onNo();
                    }
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                UI_Modal_Dialog.ButtonSound_NO,
                true
            );
        };

        QueueDialog(dlgCB, "DialogCardLimitReached");

        return null;
    }

    /// <summary>
    /// Debug list of every loaded tutorial dialog and sequence in a three-column grid. gsm is read
    /// when the method is called and is captured by every button.
    /// </summary>
    public ModalDialogObject TutorialDebugDialog()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;

        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog tutorialDebug)
        {
            tutorialDebug.Setup("TUTORIAL DEBUG", "Here be dialogs loaded from json. yarr.", null);
            tutorialDebug.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_None);
            tutorialDebug.ShowCloseButton(true);
            tutorialDebug.SetButtonGridConstraintCount(3);

            var dialogs = TutorialManagerBehaviour.screenTutorials.Dialogs;
            foreach (var dialog in dialogs)
            {
                string dialogKey = dialog.Key;
                tutorialDebug.RegisterButton(dialogKey, UI_Modal_Dialog.ButtonAlign.AlignGrid, delegate() {
                    TutorialDialogData debugDialog = dialogs[dialogKey];

                    var initParams = new TutorialInitParams(debugDialog, dialogKey);
                    // Closing a previewed tutorial queues this list again, so the tester returns
                    // to it.
                    initParams.closedCB = delegate (int idx) {
                        TutorialDebugDialog();
                    };

                    ShowTutorialDialog(initParams);
                });
            }

            // also some sequences?
            foreach (var seq in TutorialManagerBehaviour.screenTutorials.Sequences)
            {
                string SequenceTutorialKey = seq.Key;
                tutorialDebug.RegisterButton(SequenceTutorialKey, UI_Modal_Dialog.ButtonAlign.AlignGrid, delegate()
                {
                    // Overwrites the sequence key in the loaded tuning, then resets tutorial state
                    // and loads that script. "Reset & Reload" below reuses whichever key was
                    // stored last.
                    gsm.tuning.welcomeflow.SequenceTutorialKey = SequenceTutorialKey;
                    TutorialManagerBehaviour.Reset(true);
                    TutorialManagerBehaviour.LoadScript(gsm.tuning.welcomeflow.SequenceTutorialKey);
                });
            }

            // reset tutorial
            tutorialDebug.RegisterButton("Reset & Reload", UI_Modal_Dialog.ButtonAlign.AlignGrid, delegate ()
            {
                TutorialManagerBehaviour.Reset(true);
                TutorialManagerBehaviour.LoadScript(gsm.tuning.welcomeflow.SequenceTutorialKey);
            });
        };

        QueueDialog(dlgCB, "DialogTutorialDebug");

        return null;
    }
    /// <summary>
    /// Player-facing list of tutorials. Only dialog keys whose localization in "FE Tutorials" comes
    /// back non-empty get a button, labelled with that text, and closing a tutorial reopens this
    /// list.
    /// </summary>
    public ModalDialogObject TutorialDialogs()
    {
        var gsm = Manager<GameStateManager>.Instance;
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog tutorialDebug)
        {
            tutorialDebug.Setup(LocalizationHelper.Localize("TipLog_Tutorials_Title", "Message Boxes"), string.Empty, null);
            tutorialDebug.applyDecorator(UI_Modal_Dialog.ModalDialogDecorator.Deco_None);
            tutorialDebug.ShowCloseButton(true);
            tutorialDebug.SetButtonGridConstraintCount(3);

            var dialogs = TutorialManagerBehaviour.screenTutorials.Dialogs;
            foreach (var dialog in dialogs)
            {
                var locText = LocalizationHelper.Localize(dialog.Key, "FE Tutorials");
                if (locText != string.Empty)
                {
                    string dialogKey = dialog.Key;
                    tutorialDebug.RegisterButton(locText, UI_Modal_Dialog.ButtonAlign.AlignGrid, delegate ()
                    {
                        TutorialDialogData tutDialog = dialogs[dialogKey];

                        var initParams = new TutorialInitParams(tutDialog, dialogKey);
                        initParams.closedCB = delegate (int idx) {
                            TutorialDialogs();
                        };

                        ShowTutorialDialog(initParams);
                    });
                }
            }
        };

        QueueDialog(dlgCB, "DialogTutorials");

        return null;
    }

    /// <summary>
    /// Construction sets these defaults: no close callback, locCategory "FE Tutorials/" with a
    /// trailing slash, and bottomMsgLocalized false. Callers set closedCB afterwards.
    /// </summary>
    public class TutorialInitParams
    {
        public TutorialDialogData dialogData;
        public string name;

        public UI_Modal_Dialog.DialogClosedCallback closedCB;

        public string locCategory;
        public bool bottomMsgLocalized;

        public TutorialInitParams(TutorialDialogData _dialogData, string _name)
        {
            dialogData = _dialogData;
            name = _name;

            closedCB = null;
            locCategory = "FE Tutorials/";
            bottomMsgLocalized = false;
        }
    };

    /// <summary>
    /// The tutorial prefab is instantiated inside the shared screen at display time, and
    /// initParams, including a closedCB set after construction, is read then.
    /// </summary>
    public void ShowTutorialDialog( TutorialInitParams initParams )
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog tut)
        {
            GameObject go = tut.RegisterCustomDialog(Dialog_Tut_Prefab, initParams.closedCB);
            ModalDialog_Tutorial newTut = go.GetComponent<ModalDialog_Tutorial>();
            newTut.SetTutorialDialog(initParams);
        };

        // The queue name appends base.name, the name of the GameObject this manager sits on.
        QueueDialog(dlgCB, "DialogTutorial-" + base.name );
    }

    public ModalDialogObject ShowRatingsDialog()
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog ratingsDialog)
        {
            // The ratings prefab is registered without a close callback.
            GameObject ratingsDialogObject = ratingsDialog.RegisterCustomDialog(RatingsDialogPrefab, null);
        };

        QueueDialog(dlgCB, "DialogRatings");

        return null;
    }

    // pass in a null entry connect a no-op.
    public ModalDialogObject ShowWaitingSpinnerDialog( ModalDialog_WaitingSpinner.WatingFinished waitingFinishCondition )
    {
        // A null condition returns before anything is queued, so no spinner is shown.
        if (waitingFinishCondition == null) return null;
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog waitingSpinnerDialog)
        {
            GameObject waitingSpinnerDialogObject = waitingSpinnerDialog.RegisterCustomDialog(WaitingSpinnerDialogPrefab, null);
            ModalDialog_WaitingSpinner spinner = waitingSpinnerDialogObject.GetComponent<ModalDialog_WaitingSpinner>();
            // The condition is handed to the spinner component once the prefab instance exists.
            spinner.SpinnerFinishedCondition = waitingFinishCondition;
        };

        QueueDialog(dlgCB, "DialogWaitingSpinner");

        return null;
    }

    public ModalDialogObject ShowTrophyRewardsDialog(DailyTrophyType dailyTrophyType)
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog trophyRewards)
        {
            GameObject trophyRewardsObject = trophyRewards.RegisterCustomDialog(TrophyRewardsDialogPrefab, null);
            ModalDialog_DailyTrophy dt = trophyRewardsObject.GetComponent<ModalDialog_DailyTrophy>();
            // dailyTrophyType is captured now and applied to the spawned component when the entry
            // reaches the front.
            dt.SetType(dailyTrophyType);
        };

        QueueDialog(dlgCB, "DialogTrophyRewards");

        return null;
    }

    public ModalDialogObject ShowOfferPackDialog(ClientInterfaces.IStoreOffer model)
    {
        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog offerpack)
        {
            GameObject rewardsTeamUpObject = offerpack.RegisterCustomDialog(StoreOfferPackDialogPrefab, null);
            StoreOfferViewModel rt = rewardsTeamUpObject.GetComponent<StoreOfferViewModel>();
            // model is captured when queued and passed to Setup, with true as the second argument,
            // at display time.
            rt.Setup(model, true);
        };

        QueueDialog(dlgCB, "OfferPack");

        return null;
    }

    /// <summary>
    /// Queues only when a MatchInputData document exists. proxy is captured now and used again when
    /// the dialog closes.
    /// </summary>
    public ModalDialogObject ShowMatchResultsWaiting()
    {
        GameStateProxy proxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        var matchInputData = proxy.GetDocument<MatchInputData>();
        if (matchInputData == null)
        {
            return null;
        }

        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog resultsWaitingDialog)
        {
            resultsWaitingDialog.Setup(LocalizationHelper.Localize("MatchCompletedTitle", "Message Boxes"),
                               LocalizationHelper.Localize("MatchCompletedMessage", "Message Boxes"), delegate(int buttonID)
        {
                    // The closed callback ignores buttonID. It writes the results cache, selects
                    // the tournament for tournament games and displays the results with the
                    // written output.
                    var outParams = MatchResultsFileCache.Write();
                    // MatchResultData is read when this callback runs, not when the dialog was
                    // queued.
                    var matchResultData = proxy.GetDocument<MatchResultData>();

                    if (matchResultData.matchInput.gameType == GameType.TOURNAMENT)
                    {
                        TournamentManager.Instance().SetSelectedTournament(matchResultData.matchInput.TournamentID, false);
                    }

                    MatchResultFlow.DisplayMatchResults(matchResultData.matchResult, matchResultData.matchInput.gameType, outParams, false);
                });
                    // A single button with an empty action; the results flow runs in the callback
                    // given to Setup above.
                    resultsWaitingDialog.RegisterButton(LocalizationHelper.Localize("MatchCompletedButton", "Message Boxes"), UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
                    {
                    },
                    null,
                    UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                    null,
                    singleButtonDialogCloseOnBack);
        };

        QueueDialog(dlgCB, "DialogMatchResultsWaiting");

        return null;
    }

    public ModalDialogObject ShowEnergyBonusPurchasedDialog(ModalDialog_EnergyExtensionPurchaseBonus.Config config)
    {
        SpawnDialogCallback dlgCB = delegate(UI_Modal_Dialog energyBonus)
        {
            GameObject eb = energyBonus.RegisterCustomDialog(EnergyPurchaseBonusDialogPrefab, null);
            ModalDialog_EnergyExtensionPurchaseBonus ebo = eb.GetComponent<ModalDialog_EnergyExtensionPurchaseBonus>();
            // config is captured when queued and applied to the bonus component at display time.
            ebo.Setup(config);
        };

        QueueDialog(dlgCB, "DialogEnergyBonusPurchased");

        return null;
    }

    /// <summary>
    /// Yes starts a coroutine from this delegate, passing it the cup key.
    /// </summary>
    public delegate IEnumerator StartCupModeCallback(string key);

    public ModalDialogObject ShowStartCupDialog(StartCupModeCallback callback, string key, CurrencyType currencyType, int cost)
    {
        // Debug.Assert only reports a failure, so invalid arguments still reach the dialog.
        Debug.Assert(callback != null, "No callback provided!");
        Debug.Assert(currencyType != CurrencyType.Count, "Invalid currency type provided!");
        Debug.Assert(cost > 0, "Invalid cost provided: " + cost);

        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog messageOverlay)
        {
            string currencyText = string.Empty;
            // Premium has one term. Standard uses the singular term when cost is 1 and the plural
            // otherwise, so cost 1 gives the _Singular term and cost 5 the plural. Any other type
            // asserts and leaves the text empty.
            switch (currencyType)
            {
                case CurrencyType.Premium:
                    currencyText = LocalizationManager.GetTermTranslation("ZendaTro/CURRENCY_TYPE_Premium");
                    break;

                case CurrencyType.Standard:
                    currencyText = cost == 1 ? LocalizationManager.GetTermTranslation("ZendaTro/CURRENCY_TYPE_Standard_Singular")
                                                : LocalizationManager.GetTermTranslation("ZendaTro/CURRENCY_TYPE_Standard");
                    break;

                default:
                    Debug.Assert(false, "Invalid currency type provided: " + currencyType.ToString());
                    break;
            }

            string title = LocalizationManager.GetTermTranslation("Cups Menus/FE_POPUP_CUP_RESTART_Title");
            string desc = LocalizationManager.GetTermTranslation("Cups Menus/FE_POPUP_CUP_RESTART_Description");
            // Fills the [cost] and [currency] placeholders: cost 5 in Standard puts "5" and the
            // plural Standard term into the description.
            desc = desc.Replace("[cost]", cost.ToString());
            desc = desc.Replace("[currency]", currencyText);
            messageOverlay.Setup(title, desc, null);

            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/FE_YESBUTTON"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate ()
                {
                    // The coroutine is started on CoroutineManager rather than on this component.
                    CoroutineManager.StartCoroutine(callback(key));
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null,
                false
                );

            // No has a null action and passes true as the trailing flag, while Yes passes false.
            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/FE_NOBUTTON"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, null,
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null,
                true
                );
        };
        QueueDialog(dlgCB, "DialogCupModeConfirmStart");

        return null;
    }

    public ModalDialogObject ShowNoTournamentsDialog()
    {
        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog messageOverlay)
        {
            string title = LocalizationManager.GetTermTranslation("Message Boxes/FE_EVENTS_POPUP_UNAVAILABLE_TITLE");
            string desc = LocalizationManager.GetTermTranslation("Message Boxes/FE_EVENTS_POPUP_UNAVAILABLE_MESSAGE");
            messageOverlay.Setup(title, desc, null);

            // A single acknowledgement button with a null action, using the shared single-button
            // flag.
            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/ACCEPT_BUTTON_TEXT"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, null,
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null,
                singleButtonDialogCloseOnBack
                );
        };
        QueueDialog(dlgCB, "DialogEventsUnavailable");

        return null;
    }

    public ModalDialogObject ShowCharacterDownloadErrorDialog()
    {
        // Skips queuing when an entry with this name is already waiting. An instance already on
        // screen has left the queue and is not checked.
        foreach (var queuedDialog in _dialogStack)
        {
            if (queuedDialog.Name == "DialogCharacterDownloadError")
            {
                return null;
            }
        }

        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog messageOverlay)
        {
            string title = LocalizationManager.GetTermTranslation("Error Messages/ERROR_DEFAULT_TITLE");
            string desc = LocalizationManager.GetTermTranslation("Error Messages/ERROR_DEFAULT_MESSAGE");
            messageOverlay.Setup(title, desc, null);

            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/ACCEPT_BUTTON_TEXT"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
                {
                    // Accepting reboots the game through GameStateManager.
                    GameStateManager.Instance.Reboot();
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null,
                singleButtonDialogCloseOnBack
                );
        };
        QueueDialog(dlgCB, "DialogCharacterDownloadError");

        return null;
    }

    public ModalDialogObject ShowQuitGameDialog()
    {
        SpawnDialogCallback dlgCB = delegate (UI_Modal_Dialog messageOverlay)
        {
            string title = LocalizationManager.GetTermTranslation("Message Boxes/EXIT_CONFIRMATION_TITLE");
            string desc = LocalizationManager.GetTermTranslation("Message Boxes/EXIT_CONFIRMATION_MESSAGE");
            messageOverlay.Setup(title, desc, null);

            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/FE_YESBUTTON"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
                {
                    // Application.Quit is ignored in the Unity editor; the log line records the
                    // request in either case.
                    Application.Quit();
                    Debug.Log("Application.Quit()");
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null,
                true
                );

            // No omits the trailing flag and so takes RegisterButton's default, unlike Yes, which
            // passes true.
            messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/FE_NOBUTTON"),
                UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate()
                {
                },
                null,
                UI_Modal_Dialog.DEFAULT_BUTTON_DELAY,
                null
                );
        };
        QueueDialog(dlgCB, "DialogQuitPrompt");

        return null;
    }
}
