/*
 * Keeps the top bar in step with the user's currency balances and the active scene, and routes its
 * buttons to store, back and home navigation. Balance changes set a target value and start a
 * countdown, and Update eases the shown numbers from the last settled value towards that target
 * until the countdown runs out. Purchase effects fly particles towards the counters, showing the
 * overlay for the duration if it is not already up. Button visibility and interactivity are driven
 * through a flag mask mapped to the serialized buttons, and scene changes swap the title text
 * midway through its animation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using dortelor.tech;
using dalnevex.soccer;
using ZendaTro;
using ClientInterfaces;

public class UIOverlay_TopMenu : UIOverlay
{
    /// <summary>
    /// Length in seconds of one counter animation; Update also divides by it to get the lerp
    /// fraction.
    /// </summary>
    public float CurrencyUpdateAnimLength = 1f;

    /// <summary>
    /// VISIBLE and HIDDEN share the numeric values of Interactive and Hidden, so switches and
    /// comparisons treat each alias exactly like its partner.
    /// </summary>
    public enum ButtonState
    {
        Interactive,
        NonInteractive,
        Hidden,

        VISIBLE = Interactive,
        HIDDEN = Hidden
    }

    /// <summary>
    /// Each member is a single bit, so callers can OR several buttons into one mask; All is the
    /// union of the six bits and matches no single button.
    /// </summary>
    [Flags]
    public enum ButtonType
    {
        Back = 1 << 0,
        Home = 1 << 1,
        PremiumCurrency = 1 << 2,  
        StandardCurrency = 1 << 3,
        StoreOfferPack = 1 << 4,
        Store = 1 << 5,
        All = Back | Home | PremiumCurrency | StandardCurrency | StoreOfferPack | Store,
    }

    [SerializeField]
    private UnityEngine.UI.Button BackButton = null;
    [SerializeField]
    private UnityEngine.UI.Button HomeButton = null;
    [SerializeField]
    private UnityEngine.UI.Button PremiumCurrencyButton = null;
    [SerializeField]
    private UnityEngine.UI.Button StandardCurrencyButton = null;
    [SerializeField]
    private UnityEngine.UI.Button StoreOfferPackButton = null;
    [SerializeField]
    private UnityEngine.UI.Button StoreButton = null;
    [SerializeField]
    private TextMeshProUGUI TMP_Title;

    [SerializeField]
    public EnergyBarPercentage UI_EnergyBar;
    [SerializeField]
    public EnergyBarPercentage UI_EventEnergyBar;

    [SerializeField]
    public ParticleSystem Purchase_Effect_Gold = null;
    [SerializeField]
    public ParticleSystem Purchase_Effect_Bucks = null;

    //Display Texts
    [SerializeField]
    private TextMeshProUGUI CurrencyGoldText;
    [SerializeField]
    private TextMeshProUGUI CurrencyBucksText;

    //particle targets
    [SerializeField]
    private Transform GoldParticleTarget;
    [SerializeField]
    private Transform BucksParticleTarget;

    //offer holder
    [SerializeField]
    private GameObject StoreGroup;
    [SerializeField]
    private StoreOfferTopMenuViewModel StoreOfferViewModel;

    /// <summary>
    /// Start point of the running counter animation, per currency; it only changes when an
    /// animation ends or ForceSetValue runs, not on every frame.
    /// </summary>
    private hhDictionary<CurrencyType, int> DisplayValue;
    /// <summary>
    /// Value the counters ease towards; SyncCurrencyDisplay, ForceSetValue and AddCurrencyAnimation
    /// all write here.
    /// </summary>
    private hhDictionary<CurrencyType, int> TargetValue;


    /// <summary>
    /// Seconds left in the counter animation; any value above zero makes Update keep animating.
    /// </summary>
    private float currencyTick;
    /// <summary>
    /// One-shot inspector toggle: Update plays a premium purchase effect at the origin and clears
    /// the flag in the same frame.
    /// </summary>
    public bool _debugPlayEffect;


    /// <summary>
    /// Scenes during which the overlay is hidden; the list goes to the common overlay visibility
    /// object and to the screen manager's untracked registration.
    /// </summary>
    readonly List<Scenes> _HideList = new List<Scenes>
    {
         Scenes.GeneralRewards,
         Scenes.PostMatchFlow,
         Scenes.PreMatchFlow,
         Scenes.Splash,
         Scenes.Boot,
         Scenes.MatchFlow, 
         Scenes.PlayerResults,
         Scenes.MatchFlowCardSelect

};

    private ICommonOverlayVisibility _commonOverlay = null;

    /// <summary>
    /// Maps each single-bit ButtonType to its serialized button, so masks and snapshots can be
    /// applied by key.
    /// </summary>
    private hhDictionary<ButtonType, UnityEngine.UI.Button> _buttonTypeDict = null;

    protected override void Awake()
    {
        // Listening starts in Awake so a screen-load completion or currency sync that arrives
        // before the overlay is first shown is still handled.
        EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
        EventManager.AddListener<SyncCurrencyEvent>(OnSyncCurrencyEvent);

        DisplayValue = new hhDictionary<CurrencyType, int>();
        TargetValue = new hhDictionary<CurrencyType, int>();
        // Seeds a zero for the enum values cast from 0 and 1, so both maps hold those currencies
        // before any lookup or += runs on them.
        for (int i = 0; i < 2; i++)
        {
            DisplayValue[(CurrencyType)i] = 0;
            TargetValue[(CurrencyType)i] = 0;
        }

        _buttonTypeDict = new hhDictionary<ButtonType, UnityEngine.UI.Button>();
        _buttonTypeDict.Add(ButtonType.Back, BackButton);
        _buttonTypeDict.Add(ButtonType.Home, HomeButton);
        _buttonTypeDict.Add(ButtonType.PremiumCurrency, PremiumCurrencyButton);
        _buttonTypeDict.Add(ButtonType.StandardCurrency, StandardCurrencyButton);
        _buttonTypeDict.Add(ButtonType.StoreOfferPack, StoreOfferPackButton);
        _buttonTypeDict.Add(ButtonType.Store, StoreButton);

        // The base Awake runs last, after the currency and button maps exist.
        base.Awake();
    }

    private void OnDestroy()
    {
        // Undoes the registrations made in OnScreenLoadComplete and Awake so the screen manager
        // and event system stop calling into a destroyed object.
        var screenManager = ScreenManager.Instance;
        screenManager.UnregisterCommonScreen(_commonOverlay);
        _commonOverlay = null;

        // Removing a handler that was never added is a no-op for C# events, so this line also runs
        // cleanly if no screen load ever completed.
        screenManager.OnSceneChange        -= OnSceneChange;

        EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
        EventManager.RemoveListener<SyncCurrencyEvent>(OnSyncCurrencyEvent);
    }

    private void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
    {
        Debug.Assert(ScreenManager.Initialized);
        var screenManager = ScreenManager.Instance;
        screenManager.OnSceneChange += OnSceneChange;

        // The visibility object gets the hide list plus callbacks that switch every button on or
        // off as a group.
        _commonOverlay = new CommonOverlayVisibility<UIOverlay_TopMenu>(_HideList, SetAllButtonsInteractive, SetAllButtonsNonInteractive);
        screenManager.RegisterCommonScreen(_commonOverlay);
        screenManager.RegisterForNotTracked(_HideList);
    }

    public ICommonOverlayVisibility GetCommonOverlay()
    {
        return _commonOverlay;
    }

    public override void OnFirstTimeInitialize()
    {
        // Pulls the current balances on first initialization so the counters start animating
        // towards real values.
        SyncCurrencyDisplay();

        base.OnFirstTimeInitialize();
    }

    public void SetStoreOfferManager(IStoreOffer model)
    {
        StoreOfferViewModel.Setup(model);
    }

    public override IEnumerator Initialize()
    {
        yield return base.Initialize();
    }

    private void OnSyncCurrencyEvent(SyncCurrencyEvent evt, object target)
    {
        SyncCurrencyDisplay();
    }

    public void SyncCurrencyDisplay()
    {
        // Without an initialized GameStateManager there is no balance to read, so the targets stay
        // as they are.
        if (Manager<GameStateManager>.Initialized)
        {
            var gSM = Manager<GameStateManager>.Instance;
            GameStateProxy _userState = gSM.GetGameStateProxy(TeamType.User);
            UserData user = _userState.user;
            int goldValue = user.currency.balance[CurrencyType.Premium];
            int bucksValue = user.currency.balance[CurrencyType.Standard];

            // The countdown restarts only when a balance differs from its target. The lerp then
            // starts again from DisplayValue, the value settled by the last finished animation,
            // not from the number currently on screen.
            if (goldValue != TargetValue[CurrencyType.Premium] || bucksValue != TargetValue[CurrencyType.Standard])
            {
                currencyTick = CurrencyUpdateAnimLength;
                TargetValue[CurrencyType.Premium] = goldValue;
                TargetValue[CurrencyType.Standard] = bucksValue;
            }
        }
    }

    public void ForceSetValue(CurrencyType currency, int value)
    {
        // Nothing happens when the value already equals the target, even while an animation
        // towards it is running.
        if (value != TargetValue[currency])
        {
            // Zeroing the countdown stops the animation for both currencies, and the new value is
            // written straight into the forced currency's text.
            currencyTick = 0f;
            TargetValue[currency] = value;
            DisplayValue[currency] = value;

            if(currency == CurrencyType.Premium)
            {
                CurrencyGoldText.text = DisplayValue[CurrencyType.Premium].ToString();
            }
            else if (currency == CurrencyType.Standard)
            {
                CurrencyBucksText.text = DisplayValue[CurrencyType.Standard].ToString();
            }

        }
    }

    public void AddCurrencyAnimation(CurrencyType type, Vector3 origin, int valueAdd)
    {
        // Adds to the target rather than reading the game state, so a later SyncCurrencyDisplay
        // changes nothing if the stored balance matches the summed target.
        currencyTick = CurrencyUpdateAnimLength;
        TargetValue[type] += valueAdd;
        StartCoroutine(DoPurchaseEffect(origin, type));

    }

    private IEnumerator DoPurchaseEffect(Vector3 origin, CurrencyType currency)
    {
        bool hideOverlay = false;
        // Remembers whether the store group was active so the last step can put it back after
        // forcing it on for the effect.
        bool storeactive = StoreGroup.activeSelf;

        StoreGroup.SetActive(true);

        Dictionary<ButtonType, ButtonState> buttonStates = null;

        // If the overlay's scene is not active, the current button states are saved, every button
        // is locked and the overlay is shown just for the effect; the saved states are reapplied
        // when it is hidden again.
        if (!GetSceneActiveState())
        {
            buttonStates = GetButtonStates();
            SetAllButtonsNonInteractive();
            hideOverlay = true;
            ScreenManager.Instance.ShowScreen<UIOverlay_TopMenu>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
        }


        if (currency == CurrencyType.Standard)
        {
            // Stop before Play restarts the particle system from the beginning even if an earlier
            // effect is still playing.
            Purchase_Effect_Bucks.Stop();
            Purchase_Effect_Bucks.Play();
            // The x and y come from the origin while z is kept from the effect's own transform, so
            // only the screen-plane position moves.
            Purchase_Effect_Bucks.transform.position = new Vector3(origin.x, origin.y, Purchase_Effect_Bucks.transform.position.z);

            Vector3 worldspace = new Vector3(origin.x, origin.y, Purchase_Effect_Bucks.transform.position.z);

            //work out the correct target
            Transform target;
            if (currency == CurrencyType.Premium)
            {
                target = GoldParticleTarget;
            }
            else
            {
                target = BucksParticleTarget;
            }

            Purchase_Effect_Bucks.gameObject.GetComponent<ParticleSeekToTarget>().Setup(target, worldspace);
            AudioController.Play("CurrRegLoop");
        }
        else if(currency == CurrencyType.Premium)
        {
            Purchase_Effect_Gold.Stop();
            Purchase_Effect_Gold.Play();
            Purchase_Effect_Gold.transform.position = new Vector3(origin.x, origin.y, Purchase_Effect_Gold.transform.position.z);

            Vector3 worldspace = new Vector3(origin.x, origin.y, Purchase_Effect_Gold.transform.position.z);

            //work out the correct target
            Transform target;
            if (currency == CurrencyType.Premium)
            {
                target = GoldParticleTarget;
            }
            else
            {
                target = BucksParticleTarget;
            }

            Purchase_Effect_Gold.gameObject.GetComponent<ParticleSeekToTarget>().Setup(target, worldspace);
            AudioController.Play("CurrPremLoop");
        }

        // Waits one frame at a time until neither particle system is playing, so an overlapping
        // effect of the other currency also holds this coroutine open.
        while (Purchase_Effect_Bucks.isPlaying || Purchase_Effect_Gold.isPlaying)
        {
            yield return null;
        }

        // Both loops are stopped whichever currency played, and then the stop sound matching this
        // call's currency is played.
        AudioController.Stop("CurrPremLoop");
        AudioController.Stop("CurrRegLoop");
        if (currency == CurrencyType.Standard)
        {
            AudioController.Play("CurrRegLoopStop");
        }
        else if (currency == CurrencyType.Premium)
        {
            AudioController.Play("CurrPremLoopStop");
        }

        // Only the branch that showed the overlay hides it and restores the saved button states.
        if (hideOverlay)
        {
            ScreenManager.Instance.HideOverlay<UIOverlay_TopMenu>(DEFAULT_TRANSITION_OUT);
            SetButtonsState(buttonStates);
        }

        // The store group returns to the state it had when the effect began.
        StoreGroup.SetActive(storeactive);
        

    }

    private void Update()
    {
        // Starting the coroutine and clearing the flag in the same frame plays the debug effect
        // exactly once per toggle.
        if(_debugPlayEffect)
        {
            StartCoroutine(DoPurchaseEffect(new Vector3(0f, 0f, -100f), CurrencyType.Premium));
            _debugPlayEffect = false;
        }


        // The fraction grows from 0 to 1 as the countdown falls. With length 1, display 100 and
        // target 200, at tick 0.75 the fraction is 0.25, Lerp gives 125 and CeilToInt shows 125.
        // Ceiling rounds partial steps up towards the target on increases.
        if (currencyTick > 0f)
        {
            //gold
            int goldValue = Mathf.CeilToInt(Mathf.Lerp(DisplayValue[CurrencyType.Premium], TargetValue[CurrencyType.Premium], ((CurrencyUpdateAnimLength - currencyTick) / CurrencyUpdateAnimLength)));
            CurrencyGoldText.text = goldValue.ToString();

            //bucks
            int bucksValue = Mathf.CeilToInt(Mathf.Lerp(DisplayValue[CurrencyType.Standard], TargetValue[CurrencyType.Standard], ((CurrencyUpdateAnimLength - currencyTick) / CurrencyUpdateAnimLength)));
            CurrencyBucksText.text = bucksValue.ToString();

            // Frame time is taken off after drawing, so the first frame of an animation shows the
            // start value exactly.
            currencyTick -= Time.deltaTime;

            // On expiry the targets become the new display start points, and the texts are set to
            // the exact targets so no rounded intermediate value is left on screen.
            if (currencyTick <= 0)
            {
                currencyTick = 0;

                var gSM = Manager<GameStateManager>.Instance;
                GameStateProxy _userState = gSM.GetGameStateProxy(TeamType.User);
                UserData user = _userState.user;
                DisplayValue[CurrencyType.Premium] = TargetValue[CurrencyType.Premium];
                DisplayValue[CurrencyType.Standard] = TargetValue[CurrencyType.Standard];

                CurrencyGoldText.text = DisplayValue[CurrencyType.Premium].ToString();
                CurrencyBucksText.text = DisplayValue[CurrencyType.Standard].ToString();
            }
        }
    }

    public void GoldCurrency_OnClick()
    {
        // When the store is already showing, only its tab is switched, which avoids pushing
        // another store screen.
        if (ScreenManager.Instance.CurrentScreen == Scenes.Store)
        {
            ScreenManager.Instance.GetScreen<UIScreen_Store>().SetActiveTab(StoreIAPTabType.PremiumCurrency);
        }
        else
        {
            ScreenManager.Instance.GoToStore(StoreIAPTabType.PremiumCurrency);
        }
    }

    public void BucksCurrency_OnClick()
    {
        if (ScreenManager.Instance.CurrentScreen == Scenes.Store)
        {
            ScreenManager.Instance.GetScreen<UIScreen_Store>().SetActiveTab(StoreIAPTabType.SecondaryCurrency);
        }
        else
        {
            ScreenManager.Instance.GoToStore(StoreIAPTabType.SecondaryCurrency);
        }
    }

    public void BackBtn_OnClick()
    {
        ScreenManager.Instance.BackButtonSelected();
    }

    public void HomeBtn_OnClick()
    {
        ScreenManager.Instance.GoHome(true);
    }

    protected override void OnPreTransitionIn()
    {
        UI_EnergyBar.OnEnterScene();
        UI_EventEnergyBar.OnEnterScene();
        base.OnPreTransitionIn();
    }

    /// <summary>
    /// Every energy type other than EventEnergy gets the match energy bar.
    /// </summary>
    public EnergyBarPercentage GetEnergyBar(EnergyType etype)
    {
        if(etype == EnergyType.EventEnergy)
        {
            return UI_EventEnergyBar;
        }
        else//EnergyType.eMatch
        {
            return UI_EnergyBar;
        }
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
    }

    public void BTN_Store_OnClick()
    {
        // Tapping the store button while in the store does nothing.
        if (ScreenManager.Instance.CurrentScreen != Scenes.Store)
        {
            ScreenManager.Instance.GoToStore(StoreIAPTabType.CardPacks);
        }
    }

    private void SetAllButtonsNonInteractive()
    {
        SetButtonsState(ButtonType.All, ButtonState.NonInteractive);
    }

    private void SetAllButtonsInteractive()
    {
        SetButtonsState(ButtonType.All, ButtonState.Interactive);
    }

    public void SetButtonsState(ButtonType bType, ButtonState bState)
    {
        // Walks every ButtonType value and applies the state to each bit set in the mask. For
        // Back|Home, only Back and Home satisfy (mask & bit) == bit, so only those two change.
        foreach(ButtonType buttonType in Enum.GetValues(typeof(ButtonType)))
        {
            // All is skipped because it has no entry in the button map; with an All mask it would
            // also match itself.
            if(buttonType == ButtonType.All)
            {
                continue;
            }
            else if ((bType & buttonType) == buttonType)
            {
                Debug.Assert(_buttonTypeDict.ContainsKey(buttonType), string.Format("Button Dict doesn't contain key '{0}'!", buttonType.ToString()));
                Debug.Assert(_buttonTypeDict[buttonType] != null, string.Format("Button '{0}' is NULL!", buttonType.ToString()));
                Debug.Assert(_buttonTypeDict[buttonType].gameObject != null, string.Format("GO for Button '{0}' is NULL!", buttonType.ToString()));

                ApplyButtonState(buttonType, bState);
            }
        }
    }

    public void SetButtonsState(Dictionary<ButtonType, ButtonState> states)
    {
        // Applies a snapshot such as the one from GetButtonStates, one entry per button, in
        // dictionary order.
        foreach (KeyValuePair<ButtonType, ButtonState> state in states)
        {
            ApplyButtonState(state.Key, state.Value);
        }
    }

    private void ApplyButtonState(ButtonType bType, ButtonState bState)
    {
        switch (bState)
        {
            // Hiding only deactivates the GameObject; the back listener registration is left
            // untouched.
            case ButtonState.Hidden:
                _buttonTypeDict[bType].gameObject.SetActive(false);
                break;
            // Both visible states reactivate the GameObject first, and the Back button
            // re-registers its BackButtonListener each time it becomes visible.
            case ButtonState.Interactive:
                _buttonTypeDict[bType].gameObject.SetActive(true);
                _buttonTypeDict[bType].interactable = true;

                if (bType == ButtonType.Back)
                {
                    _buttonTypeDict[bType].GetComponent<BackButtonListener>().Register();
                }
                break;
            case ButtonState.NonInteractive:
                _buttonTypeDict[bType].gameObject.SetActive(true);
                _buttonTypeDict[bType].interactable = false;

                if (bType == ButtonType.Back)
                {
                    _buttonTypeDict[bType].GetComponent<BackButtonListener>().Register();
                }
                break;
            // Reached only by a value outside the declared members, since the aliases match their
            // partners' cases.
            default:
                Debug.LogError(string.Format("Unsupported Button State: {0}", bState.ToString()));
                break;
        }
    }

    /// <summary>
    /// A type missing from the map or an inactive button is reported as Hidden; otherwise
    /// interactable chooses between the two visible states.
    /// </summary>
    public ButtonState GetButtonState(ButtonType bType)
    {
        ButtonState retState = ButtonState.Hidden;
        if (_buttonTypeDict.ContainsKey(bType) && _buttonTypeDict[bType].gameObject.activeSelf)
        {
            retState = _buttonTypeDict[bType].interactable ? ButtonState.Interactive : ButtonState.NonInteractive;
        }
        return retState;
    }

    /// <summary>
    /// Snapshots all mapped buttons using the same rules as GetButtonState, so SetButtonsState can
    /// later restore them.
    /// </summary>
    public Dictionary<ButtonType, ButtonState> GetButtonStates()
    {
        Dictionary<ButtonType, ButtonState> retDict = new Dictionary<ButtonType, ButtonState>();
        foreach (KeyValuePair<ButtonType, UnityEngine.UI.Button> kvp in _buttonTypeDict)
        {
            retDict[kvp.Key] = kvp.Value.gameObject.activeSelf ?
                kvp.Value.interactable ? ButtonState.Interactive : ButtonState.NonInteractive
                : ButtonState.Hidden;
        }
        return retDict;
    }

    public void SetTitleName(string name)
    {
        string displayName = name;
        // Skips a title that is already shown, and skips inactive objects because Unity cannot
        // start a coroutine on an inactive GameObject.
        if (displayName != TMP_Title.text && gameObject.activeSelf)
        {
            StartCoroutine(DoTitleChange(displayName));
        }
    }

    private void OnSceneChange(Scenes scene)
    {
        ScreenManager.ScreenInfo info = ScreenManager.Instance.GetScenes()[scene];

        string displayName = string.Empty;
        // Localized screens look up the term "Scenes/" plus the display name; other screens show
        // the raw display name.
        if (info.Screen.GetLocalizeDisplayName())//Ideal for the future 
        {
            string key = "Scenes/" + info.Screen.GetDisplayName();
            displayName = LocalizationManager.GetTermTranslation(key, false);
        }
        else// We will use the current for now because not not all screens are localized 
        {
            displayName = info.Screen.GetDisplayName();
        }

        SetTitleName(displayName);
    }

    private IEnumerator DoTitleChange(string title)
    {
        AnimationClip anim = TMP_Title.gameObject.animation.clip;

        TMP_Title.gameObject.animation.Play();

        // The text is swapped at half the clip's length, so with a 0.6 s clip the new title
        // appears at 0.3 s, midway through the animation.
        yield return new WaitForSeconds(anim.length * 0.5f);

        TMP_Title.text = title;
    }
}
