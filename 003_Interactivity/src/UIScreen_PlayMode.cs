/*
 * Builds and runs the play mode screen's card carousel. On first initialization it reads the
 * prefab names and priorities from tuning, sorts them by priority, loads and instantiates each
 * card prefab from Resources, wires each PlayModeCard's click to record its index, and hands the
 * instances to the scroller. _currentIndex holds the card to show: it starts at the default card,
 * is updated by card clicks, and is scrolled to when the screen transitions in. Each time the
 * scene becomes visible it hides the Home button and refreshes the cards, and OnDestroy destroys
 * the instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using dalnevex.soccer;

public class UIScreen_PlayMode : UIScreen
{
    [SerializeField]
    private Scroller PlayModeScroller;

    [SerializeField]
    private TextMeshProUGUI TeamRecord;

    [SerializeField]
    private Transform BreadcrumbParent;

    [SerializeField]
    private BreadcrumbItemBehaviour BreadcrumbPrefab;

    /// <summary>
    /// A missing key reads as -1, meaning the welcome offer has not been shown yet; the key is set
    /// to 1 once the offer is shown.
    /// </summary>
    private const string SHOW_WELCOME_PACK_POPUP_KEY = "ShowWelcomePackPopup";

    /// <summary>
    /// Resources folder prefix; each prefab name from tuning is appended to it to form the load
    /// path.
    /// </summary>
    private const string PREFAB_PATH = "dortelor/ui/cards/";
    private const string BUTTON_UNLOCK_ANIM_NAME = "CornerLockPopoff";
    /// <summary>
    /// Index, in the sorted list, of the card named as the default in tuning. It stays 0 if no card
    /// with a PlayModeCard matches that name.
    /// </summary>
    private int _defaultIndex;

    /// <summary>
    /// Holds -1 until ResetToDefaultIndex runs; the assert on transition in checks that it has been
    /// set.
    /// </summary>
    private int _currentIndex = -1;

    private GameObject[] _prefabs;

    /// <summary>
    /// Loaded resources, kept in the same index order as _prefabs.
    /// </summary>
    private UnityEngine.Object[] _resources;

    private void InitializeScroller()
    {
        Debug.Assert(GameStateManager.Initialized);
        GameStateManager gsInstance = GameStateManager.Instance;

        List<PrefabEntry> entries = new List<PrefabEntry>();

        foreach (var key in gsInstance.tuning.clientdisplay.PlayModePrefabs.PrefabPriorityDict.Keys)
        {
            PrefabEntry entry = new PrefabEntry();
            entry.name = key;
            entry.priority = gsInstance.tuning.clientdisplay.PlayModePrefabs.PrefabPriorityDict[key];
            entries.Add(entry);
        }

        // Sorts by ascending priority, so lower values come first. Example: priorities {A:2, B:1}
        // put B at index 0 and A at index 1.
        entries.Sort((PrefabEntry e1, PrefabEntry e2) => { return e1.priority.CompareTo(e2.priority); });

        _prefabs = new GameObject[entries.Count];
        _resources = new UnityEngine.Object[entries.Count];

        int numCards = 0;
        for (int i = 0; i < entries.Count; ++i)
        {
            _resources[i] = Resources.Load(PREFAB_PATH + entries[i].name);
            // Every entry gets an instance, even one without a PlayModeCard. Only entries that
            // have a PlayModeCard are wired to OnClick and considered for the default.
            _prefabs[i] = (GameObject)Instantiate(_resources[i], Vector3.zero, Quaternion.identity);
            PlayModeCard card = _prefabs[i].GetComponent<PlayModeCard>(); 
            
            if (card != null)
            {
                numCards++;
                card.Set(OnClick, i);
                if (entries[i].name == gsInstance.tuning.clientdisplay.PlayModePrefabs.DefaultPrefabName)
                {
                    _defaultIndex = i;
                }
            }
            
        }
           
        // This must run before the scroller is initialized, so the scroller starts on the default
        // card rather than on -1.
        ResetToDefaultIndex();

        PlayModeScroller.Initialize(new ScrollerDataSource(_prefabs,BreadcrumbPrefab, BreadcrumbParent), _currentIndex, true);
        PlayModeScroller.OnHighlightItem.AddListener(OnPlayModeCardHighlighted);
    }

    public override void OnFirstTimeInitialize()
    {
        InitializeScroller();
    }

    private void OnPlayModeCardHighlighted()
    {
        GameObject activeCard = PlayModeScroller.HighlightedItem;
        if (activeCard != null)
        {
            // Passing true includes inactive children, so locks on hidden parts of the card are
            // also asked to unlock with the pop-off animation.
            ButtonLockState[] lockStates = activeCard.GetComponentsInChildren<ButtonLockState>(true);
            if (lockStates != null)
            {
                foreach (ButtonLockState lockState in lockStates)
                {
                    lockState.AttemptUnlock(BUTTON_UNLOCK_ANIM_NAME);
                }
            }
        }
    }

    public override void BackButtonSelected()
    {
        // Resetting the index means the next visit opens on the default card rather than the last
        // card clicked.
        ResetToDefaultIndex();
        GoToSplash();
    }

    public void ResetToDefaultIndex()
    {
        _currentIndex = _defaultIndex;
    }

    private static void SetHomeButtonVisibility(bool visible)
    {
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.Home, visible ? UIOverlay_TopMenu.ButtonState.VISIBLE : UIOverlay_TopMenu.ButtonState.HIDDEN);
    }

    public override System.Collections.IEnumerator Initialize()
    {
        // Sets up lock state handling with a cup mode unlock controller before the base
        // initialization coroutine, which is then awaited.
        ButtonLockState.Initialize(this, new CupModeUnlockController(GameStateManager.Instance));
        yield return StartCoroutine(base.Initialize());
    }

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();

        if(TeamRecord != null)
        {
            TeamRecord.text = GameStateManager.Instance.GetMyTeamData().record.ToString();
        }

        if (PlayModeScroller != null)
        {
            Debug.Assert(_currentIndex >= 0, "Invalid card index: " + _currentIndex);
            
            // Scrolls only when the highlighted card differs from the remembered index; the intro
            // animation plays either way.
            if (_currentIndex != PlayModeScroller.HighlightedIndex)
            {
                PlayModeScroller.ScrollToIndex(_currentIndex, true);
            }

            animation.Play("UI_PlayMode_Intro");
        }

        // One-time welcome offer. The flag is written only when an offer exists, so when no offer
        // is available the check repeats on later visits.
        if (PlayerPrefs.GetInt(SHOW_WELCOME_PACK_POPUP_KEY, -1) == -1)
        {
            var model = InterfaceInjector.GetInterface<ClientInterfaces.IStoreOfferModel>();
            ClientInterfaces.IStoreOffer welcomeOffer = model.GetHighestPriorityOffer();
            if (welcomeOffer != null)
            {
                ModalDialogManager.Instance.ShowOfferPackDialog(welcomeOffer);
                PlayerPrefs.SetInt(SHOW_WELCOME_PACK_POPUP_KEY, 1);
            }
        }
    }

    public override void OnSceneBecameVisible()
    {
        // Home is hidden while this screen is visible and restored in OnSceneBecameInvisible. The
        // cards are refreshed on each appearance so that what they show is current.
        SetHomeButtonVisibility(false);
        PlayModeScroller.TrySetupBreadcrumbCards();
        TryRefreshPrefabInstances();
    }

    public override void OnSceneBecameInvisible()
    {
        SetHomeButtonVisibility(true);
    }

    private void TryRefreshPrefabInstances()
    {
        // The array is null before the first initialization, when there is nothing to refresh.
        if (_prefabs != null)
        {
            for (int i = 0; i < _prefabs.Length; i++)
            {
                PlayModeCard card = _prefabs[i].GetComponent<PlayModeCard>();
                if (card != null)
                {
                    card.Refresh();
                }
            }
        }

    }

    public override string GetDisplayName()
    {
        return base.GetDisplayName(); 
    }

    /// <summary>
    /// Passed to each card through card.Set along with the card's sorted index; the remembered
    /// index is used on the next transition in.
    /// </summary>
    private void OnClick(PlayModeCard.Type cardType, int index)
    {
        _currentIndex = index;
    }

    private void SetDefaultCardIndex(PlayModeCard.Type cardType, int index)
    {
        _currentIndex = index;
    }

    private void OnDestroy()
    {
        // Both arrays exist only after InitializeScroller. Destroying the instances and clearing
        // both arrays drops the references to the loaded objects.
        if (_prefabs == null || _resources == null)
        {
            //do nothing if not inited
            return;
        }

        for (int i = 0; i < _prefabs.Length; i++)
        {
            Destroy(_prefabs[i]);
            _prefabs[i] = null;
            _resources[i] = null;
        }

        _prefabs = null;
        _resources = null;
    }

    /// <summary>
    /// Pairs a prefab name from tuning with its sort priority.
    /// </summary>
    private class PrefabEntry
    {
        public string name;
        public int priority;
    }
}
