/*
 * Drives the in-game store screen. On first initialization it builds the premium-currency,
 * secondary-currency and card-pack lists from tuning price data. Each time the screen transitions
 * in, it spawns pooled special-offer views into a scroller. One active tab decides which scroller
 * is visible and takes raycasts, and tab changes go through SetActiveTab, which also sends
 * analytics and runs a swap animation. Item clicks start a purchase through PurchaseManager;
 * listeners hooked for that transaction are removed on success, cancel, finish or failure, and a
 * reward screen follows success. A deep-link listener registered in Start routes store, purchase,
 * tournament and permission actions.
 */
using System.Collections;
using System.Collections.Generic;
using ZendaTro;
using UnityEngine;
using UnityEngine.UI;
using ClientInterfaces;
using System.Linq;
using dortelor.tech.ObjectPool;
using TMPro;
using UnityEngine.Events;
using dalnevex.soccer;
using Analytics = dalnevex.soccer.Analytics;
using Object = UnityEngine.Object;

public class UIScreen_Store : UIScreen
{
    /// <summary>
    /// Model passed into OnSetup. The constructor defaults to the card pack tab with the adzone
    /// event on, so callers only override TabType or SendAdzoneEvent when they need something else.
    /// </summary>
    public class SetupParams : IModel
    {
        public Scenes PreviousScene;
        public StoreIAPTabType TabType;

        //Send Adzone Store event on screen start? If this is true then there must be an AdzoneStoreEvent
        //configured for the UIScreen_Store and the TabType parameter
        public bool SendAdzoneEvent;

        public SetupParams(Scenes previousScene)
        {
            // A fixed Id names this model kind. SetActiveTab later fetches the cached instance
            // through GetCachedModel and writes the chosen tab back into it, so the cached model
            // keeps the last selected tab.
            Id = "StoreSetupParams";
            PreviousScene = previousScene;
            TabType = StoreIAPTabType.CardPacks;
            SendAdzoneEvent = true;
        }

        //IModel
        public string Id { get; set; }
    }

    /// <summary>
    /// Serializable so the inspector can wire one entry per tab. The scroller is shown or hidden
    /// and its CanvasGroup toggles raycasts. The scroller group is the parent for spawned items.
    /// The button's interactability can be switched, and the toggle background marks the selected
    /// tab.
    /// </summary>
    [System.Serializable]
    public class StoreTab
    {
        public StoreIAPTabType _tabType;
        public GameObject _scroller;
        public GameObject _scrollerGroup;
        public GameObject _button;
        public GameObject _buttonToggleBG;
    }

    /// <summary>
    /// Prefix for analytics event names. The active tab's enum name is appended, so the Specials
    /// tab yields this prefix followed by "Specials".
    /// </summary>
    private const string ANALTYICS_EVENT_UI_STORE = "ui.screen.store.";
    [SerializeField] private GameObject IAPPremiumCurrencyPrefab;
    [SerializeField] private GameObject IAPSecondaryCurrencyPrefab;
    [SerializeField] private GameObject CardPackPrefab;
    [SerializeField] private GameObject RewardedVideoPrefab;
    [SerializeField] private GameObject OfferWallPrefab;
    [SerializeField] private GameObject EnergyExtensionPurchaseBonusPrefab;
    [SerializeField] private GameObject scrollBar;

    /// <summary>
    /// Starts as Specials. SetActiveTab only toggles tabs and animates when the requested tab
    /// differs, so a first setup that asks for Specials skips those steps and relies on
    /// OnPreTransitionIn's loop to apply visibility.
    /// </summary>
    private StoreIAPTabType _activeTab = StoreIAPTabType.Specials;

    /// <summary>
    /// Used as the parent in place of the card-pack scroller group when exactly one card pack is
    /// configured.
    /// </summary>
    [SerializeField] private Transform SingleCardParent;
    /// <summary>
    /// Card pack components in creation order. TutorialPurchasePack buys through the first entry.
    /// </summary>
    private List<JoinedCardPack> packs = new List<JoinedCardPack>();
    [SerializeField] private List<StoreTab> _storeTabs;
    /// <summary>
    /// Rebuilt by SpawnSpecialOffers after its first frame wait on each transition in, and recycled
    /// in OnTransitionOutComplete.
    /// </summary>
    private List<StoreOfferViewModel> _StoreOfferViewModels;

    [SerializeField] private Scroller StoreOfferScroller;
    [SerializeField] private StoreOfferViewModel StoreOfferPrefab;

    /// <summary>
    /// One list of spawned item components per tab. UpdateEnergyExtenstionPurchaseBonus walks the
    /// currency and special lists to toggle the energy bonus visuals.
    /// </summary>
    private List<IAPUIItem> _premiumCurrencyItems;
    private List<IAPUIItem> _standardCurrencyItems;
    private List<IAPUIItem> _cardPackItems;
    private List<IAPUIItem> _specialOfferItems;

    private Scenes _previousScene;

    /// <summary>
    /// Assigned only in OnFirstTimeInitialize from tuning and purchase history. It is checked for
    /// null before use, meaning no bonus is active.
    /// </summary>
    private ZendaTro.PurchaseBonus _activePurchaseBonus;
    
    // Event listeners
    private List<EventManager.EventListenerHandle> _eventlisteners;

    private void Start()
    {
        // The list is created before registering, so the deep-link listener exists only from Start
        // onward.
        _eventlisteners = new List<EventManager.EventListenerHandle>();   
        RegisterEventListeners();
    }

    private void OnDestroy()
    {
        // Removes the deep-link listener when the screen object is destroyed, so events stop
        // reaching this instance.
        UnregisterEventListeners();
    }

    private void RegisterEventListeners()
    {
        _eventlisteners.Add(EventManager.AddListener<SwrveDeeplinkEvent>(OnHandleSwrveDeepLink)); 
    }

    private void UnregisterEventListeners()
    {
        foreach (EventManager.EventListenerHandle listener in _eventlisteners)
        {
            listener.Remove();
        }
        // Each handle removes its own listener. Clearing afterwards makes a repeated call a no-op.
        _eventlisteners.Clear();
    }

    public override void OnFirstTimeInitialize()
    {    
        // Item lists for the three fixed tabs are built once here. Special offers are rebuilt on
        // every transition in instead.
        base.OnFirstTimeInitialize();

        SpawnPremiumCurrencyItems();
        SpawnSecondaryCurrencyItems();
        SpawnCardPackItems();

        // The purchase bonus comes from the user team's game state.
        GameStateProxy gsp = GameStateManager.Instance.GetGameStateProxy(TeamType.User);
        _activePurchaseBonus = TransformApi.GetActivePurchaseBonus(gsp.tuning, gsp.purchaseHistoryData);
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        // A direct cast: any IModel other than SetupParams throws InvalidCastException here.
        SetupParams setupParams = (SetupParams)model;
        _previousScene = setupParams.PreviousScene;

        //Will also handle sending Adzone event
        SetActiveTab(setupParams.TabType, setupParams.SendAdzoneEvent); 
    }

    protected override void OnPreTransitionIn()
    {
        // Applies the active tab to every StoreTab directly, without animation, including scroller
        // visibility that SetActiveTab leaves to SwapTabAnim.
        foreach (StoreTab tab in _storeTabs)
        {
            tab._buttonToggleBG.SetActive(tab._tabType == _activeTab);
            tab._scroller.SetActive((tab._tabType == _activeTab));
            tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = tab._tabType == _activeTab;
        }

        Analytics.SendEventWithDefaults(ANALTYICS_EVENT_UI_STORE + _activeTab);

        base.OnPreTransitionIn();

        // Offers appear asynchronously, because SpawnSpecialOffers waits for end of frame twice
        // before the scroller is initialized.
        StartCoroutine(SpawnSpecialOffers());
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        // Halts any running SpawnSpecialOffers or SwapTabAnim so neither keeps changing a screen
        // that has left. All scrollers are then hidden and stop taking raycasts.
        StopAllCoroutines();

        foreach (StoreTab tab in _storeTabs)
        {
            tab._scroller.SetActive(false);
            tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        foreach (StoreOfferViewModel offer in _StoreOfferViewModels)
        {
            // Each offer view from the latest spawn run goes back to the pool, so the next
            // transition in can reuse it.
            offer.Recycle();
        }
        
        // Clears the scroller's content. SpawnSpecialOffers also calls Terminate before building.
        StoreOfferScroller.Terminate();
    }

    public void SetActiveTab(StoreIAPTabType tabType, bool sendAdzoneEvent = true)
    {
        // Only a real change updates the cached model, toggle backgrounds and raycast blocking;
        // scroller visibility switches inside SwapTabAnim. Analytics runs even when the tab is
        // unchanged. For example, calling with the current tab and sendAdzoneEvent true sends both
        // the view event and the adzone event, with no animation.
        if (_activeTab != tabType)
        {
            _activeTab = tabType;
            GetCachedModel<SetupParams>().TabType = tabType;

            //Toggle tab button ON/OFF
            foreach (StoreTab tab in _storeTabs)
            {
                tab._buttonToggleBG.SetActive(tab._tabType == _activeTab);
                // Raycasts switch now, so the outgoing tab stops taking input during the out
                // animation.
                tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = tab._tabType == _activeTab;
            }

            StartCoroutine(SwapTabAnim());
        }

        Analytics.SendEventWithDefaults(ANALTYICS_EVENT_UI_STORE + _activeTab);

        if (sendAdzoneEvent)
        {
            Analytics.SendEventWithDefaults("client.adzone.store." + _activeTab);
        }
    }    

    public void SetActiveTab(int tab)
    {
        // Cast straight to StoreIAPTabType with no range check. This overload always uses the
        // default of sending the adzone event.
        SetActiveTab((StoreIAPTabType) tab);
    }

    IEnumerator SwapTabAnim()
    {
        //skip anims if current screen is not the Store screen or the 
        //animation isn't already playing.
        bool skipanims =
            _animationComp.isPlaying || ScreenManager.Instance.CurrentScreen != Scenes.Store;

        // Plays the out clip, swaps the active scroller once it ends, then plays the in clip,
        // polling isPlaying each frame. When skipped because a clip is already playing or another
        // screen is current, visibility is swapped in the frame the coroutine starts.
        if(!skipanims)
        {
            _animationComp.Play("UI_Store_SwapTab_Out");
            while (_animationComp.isPlaying)
            {
                yield return null;
            }
        }

        //Set tab visibility
        foreach (StoreTab tab in _storeTabs)
        {
            // Visibility flips between the out and in clips, so the content change happens after
            // the out clip has ended.
            tab._scroller.SetActive(tab._tabType == _activeTab);
        }

        if(!skipanims)
        {
            _animationComp.Play("UI_Store_SwapTab_In");
            while (_animationComp.isPlaying)
            {
                yield return null;
            }
        }
    }

    private void OnHandleSwrveDeepLink(SwrveDeeplinkEvent evt, object target)
    {
        char[] delimiter = { '|' };
        // The event string is lower-cased and split on '|': the first token picks the action and
        // later tokens are its arguments. For example "Store|Bucks" becomes ["store","bucks"] and
        // opens the SecondaryCurrency tab.
        string[] split = evt.EventString.ToLower().Split(delimiter);
        int argIdx = 0;

        if (argIdx < split.Length)
        {
            string action = split[argIdx++].Trim();
            switch (action)
            {
                case "store":
                {
                    //initial value
                    StoreIAPTabType storetype = StoreIAPTabType.PremiumCurrency;

                    if (argIdx < split.Length)
                    {
                        action = split[argIdx++].Trim();
                        switch (action)
                        {
                            case "cards":
                                storetype = StoreIAPTabType.CardPacks;
                                break;
                            case "gold":
                                storetype = StoreIAPTabType.PremiumCurrency;
                                break;
                            case "bucks":
                                storetype = StoreIAPTabType.SecondaryCurrency;
                                break;
                            default:
                                Debug.LogError("Invalid SwrveTalk 'store' Action specified. Defaulting to 'gold'");
                                break;
                        }
                    }
                    else
                    {
                        Debug.LogError("Invalid SwrveTalk 'store' Action specified. No Action specified.");
                    }

                    // Outside the store, ScreenManager navigates there with the chosen tab. Inside
                    // it, the tab is switched in place.
                    if (ScreenManager.Instance.CurrentScreen != Scenes.Store)
                    {
                        ScreenManager.Instance.GoToStore(storetype);
                    }
                    else
                    {
                        SetActiveTab(storetype);
                    }
                }
                    break;
                case "purchase":
                {
                    if (argIdx < split.Length)
                    {
                        action = split[argIdx++].Trim();
                        switch (action)
                        {
                            case "iap":
                            {
                                // "purchase|iap|<suffix>": the suffix is appended to a fixed
                                // prefix to form the local product id looked up below.
                                string itemId = "com.mirorex.google.bbsoccer." + split[argIdx];
                                PurchasableItem item = Unibiller.GetPurchasableItemByLocalId(itemId);
                                if (item != null)
                                {
                                    // Registered with false because StartTransaction is called
                                    // with the item on the next line.
                                    RegisterPurchaseListeners(false);
                                    PurchaseManager.Instance.StartTransaction(item);
                                }
                                else
                                {
                                    Debug.LogError("Unable to find purchaseable item for itemID: " + itemId);
                                }
                            }
                                
                                break;
                            case "cardpack":
                                //handle this on click of button in store
                                break;
                            default:
                                Debug.LogError(
                                    "Trying to specify a purchase with unsupported purchase type: " + action);
                                break;
                        }
                    }
                }
                    break;
                case "tournaments":
                    // "tournaments|<id>" selects that tournament and opens it through
                    // TournamentUtil. With no id, it tries the tournament mode screen, asserting
                    // if none exist.
                    if (argIdx < split.Length)
                    {
                        string tournamentId = split[argIdx++].Trim();

                        TournamentManager manager = TournamentManager.Instance();
                        bool wasFound = manager.SetSelectedTournament(tournamentId, true);
                        if (wasFound)
                        {
                            TournamentUtil.SelectTournament(manager, manager.SelectedTournament);
                        }
                        else
                        {
                            // Builds the id list for the assert message; two tournaments give "a,
                            // b, ", and "None" is used when the list is empty.
                            string ids = string.Empty;
                            foreach (ITournament tourn in manager.Tournaments)
                            {
                                ids = ids + tourn.Id + ", ";
                            }

                            if (ids.Length < 1)
                            {
                                ids = "None";
                            }

                            Debug.Assert(false, string.Format("Cannot go to tournament '{0}'!  Possible IDs are: '{1}'",
                                tournamentId, ids));
                        }
                    }
                    else
                    {
                        bool success =
                            TournamentUtil.TryGoToTournamentModeScreen(PreviousScreenBehaviour.Add);
                        Debug.Assert(success, "No tournaments exist!");
                    }
                    break;
                case "request_notification_permission":
                    Analytics.RequestPushPermissions();
                    break;
                default:
                    Debug.LogError("Invalid SwrveTalk Action specified. Defaulting to OpenURL");
                    // Opens evt.EventString, not the lower-cased token, so the link keeps its
                    // original case.
                    Application.OpenURL(evt.EventString);
                    break;
            }
        }
        else
        {
            Debug.LogError("Invalid SwrveTalk Action specified. Defaulting to OpenURL");
            Application.OpenURL(evt.EventString);
        }
    }

    public override void BackButtonSelected()
    {
        Analytics.SendEventWithDefaults("ui.screen.store.BackButton");

        // Returns to the scene recorded at setup if there is one, or falls back to base behavior
        // otherwise. The record is cleared either way, so a later back press without a new setup
        // takes the base path.
        if (_previousScene != Scenes.None)
        {
            ScreenManager.Instance.GoBackToScreen(_previousScene);
        }
        else
        {
            base.BackButtonSelected();
        }
        _previousScene = Scenes.None;
    }

    protected override void OnBackButtonUndefined()
    {
        // Exit Store -> Play Mode
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    private void UpdateEnergyExtenstionPurchaseBonus()
    {
        // Energy visuals apply only when a bonus exists and its Type string equals
        // "EnergyExtension". The flag is then pushed to both currency lists and to the
        // special-offer info items.
        bool energyBonusActive = _activePurchaseBonus != null && _activePurchaseBonus.Type == "EnergyExtension";

        UpdateEnergyExtenstionPurchaseBonusCurrencyItems(energyBonusActive, _premiumCurrencyItems, IAPStoreItemType.PremiumCurrency);
        UpdateEnergyExtenstionPurchaseBonusCurrencyItems(energyBonusActive, _standardCurrencyItems, IAPStoreItemType.StandardCurrency);

        // Update the energy purchase special offer items
        foreach (IAPUIItem offerItem in _specialOfferItems)
        {
            IAPUIEnergyPurchaseBonusInfoItem energyOfferItem = offerItem as IAPUIEnergyPurchaseBonusInfoItem;
            if (energyOfferItem != null)
            {
                energyOfferItem.gameObject.SetActive(energyBonusActive);
                if (energyBonusActive)
                {
                    energyOfferItem.Configure(_activePurchaseBonus);
                }
            }
        }
    }

    private void UpdateEnergyExtenstionPurchaseBonusCurrencyItems(bool energyBonusActive, List<IAPUIItem> items,
        IAPStoreItemType currencyItemType)
    {
        // Update currency items
        foreach (IAPUIItem item in items)
        {
            // Each currency item first has its BG_EnergyTab child hidden. When the bonus is
            // active, the item's local id is mapped through the billing platform's store data to a
            // store item name and looked up in BonusRewards.
            IAPUICurrencyItem currencyItem = item as IAPUICurrencyItem;
            if (currencyItem != null)
            {
                Transform specialIcon = FindChildTransform(currencyItem.transform, "BG_EnergyTab");
                // Reset first, so items with no matching energy reward end up hidden.
                specialIcon.gameObject.SetActive(false); // Initialize the energy tab as inactive

                if (energyBonusActive)
                {
                    IAPStoreDataDict iapStoreData = GameStateManager.Instance.tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];
                    string itemID = currencyItem.item.LocalId;
                    string storeItemID = iapStoreData[currencyItemType].IdToItemNameMap[itemID];

                    if (_activePurchaseBonus.BonusRewards.ContainsKey(storeItemID))
                    {
                        BonusReward reward = _activePurchaseBonus.BonusRewards[storeItemID];

                        // Only Energy-type rewards show the tab, with text built from Amount, e.g.
                        // Amount 5 gives "+5".
                        if (reward.BonusRewardType == BonusRewardType.Energy)
                        {
                            specialIcon.gameObject.SetActive(true);
                            // The first TextMeshPro child, inactive ones included, receives the
                            // amount.
                            TextMeshProUGUI textBox = specialIcon.GetComponentsInChildren<TextMeshProUGUI>(true)[0];
                            textBox.text = "+" + reward.Amount;
                        }
                    }
                }
            }

            // Info items in the same list are shown and configured with the bonus only while it is
            // active.
            IAPUIEnergyPurchaseBonusInfoItem energyInfoItem = item as IAPUIEnergyPurchaseBonusInfoItem;
            if (energyInfoItem != null)
            {
                energyInfoItem.gameObject.SetActive(energyBonusActive);
                if (energyBonusActive)
                {
                    energyInfoItem.Configure(_activePurchaseBonus);
                }
            }
        }
    }

    public void PlayIAPItemClickedAudio(StoreIAPTabType packType)
    {
        // Maps the tab type to a click sound name. Enum values not listed play nothing.
        switch (packType)
        {
            case StoreIAPTabType.PremiumCurrency:
                AudioController.Play("StoreSelectPremium");
                break;
            case StoreIAPTabType.SecondaryCurrency:
                AudioController.Play("StoreSelectSecondary");
                break;
            case StoreIAPTabType.CardPacks:
                AudioController.Play("StoreSelectCards");
                break;
            case StoreIAPTabType.Specials:
                AudioController.Play("StoreSelectSpecials");
                break;
        }
    }

    private static Transform FindChildTransform(Transform cardTransform, string name)
    {
        // Breadth-first search for a named child. It asserts on an empty name or a null transform,
        // logs an error with the transform as context when nothing matches, and returns null when
        // the transform is null or no child is found.
        Debug.Assert(!string.IsNullOrEmpty(name), "Invalid name provided to UIScreen_Store::GetChildTransform()");
        Debug.Assert(cardTransform != null, "Invalid card transform provided to UIScreen_Store::GetChildTransform()");

        Transform childTransform = null;

        if (cardTransform != null)
        {
            childTransform = cardTransform.FindChildBreathFirstSearch(name);
        }

        if (childTransform == null && cardTransform != null)
        {
            Debug.LogError("Cannot find child transform named '" + name + "' under GameObject " + cardTransform.name,
                cardTransform.gameObject);
        }

        return childTransform;
    }

    private void SpawnPremiumCurrencyItems()
    {
        // Store data is keyed by the billing platform enum's name, so each platform has its own
        // item order and id map.
        IAPStoreDataDict iapStoreDict =
                GameStateManager.Instance.tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];

        // List order follows the configured PremiumCurrency order. The ids "RewardedVideo",
        // "OfferWall" and "EnergyExtensionPurchaseBonusInfo" become special item types through
        // InstantiateItemToScrollView. Every other id is treated as a purchasable product.
        string[] orderedIAPs = iapStoreDict[IAPStoreItemType.PremiumCurrency].ItemsOrder.ToArray();
        int iapCount = orderedIAPs.Length;

        _premiumCurrencyItems = new List<IAPUIItem>();

        GameObject scrollerGroup = _storeTabs.Find(x => x._tabType == StoreIAPTabType.PremiumCurrency)._scrollerGroup;

        for (int iapIndex = 0; iapIndex < iapCount; iapIndex++)
        {
            string itemID = orderedIAPs[iapIndex];

            if (itemID == "RewardedVideo")
            {
                IAPUIRewardedVideoItem rewardedVideoItem = InstantiateItemToScrollView<IAPUIRewardedVideoItem>(RewardedVideoPrefab,
                StoreIAPTabType.PremiumCurrency, scrollerGroup);
                _premiumCurrencyItems.Add(rewardedVideoItem);
                rewardedVideoItem.RewardType = "Premium";
            }
            else if (itemID == "OfferWall")
            {
                IAPUIOfferWallItem offerWallItem = InstantiateItemToScrollView<IAPUIOfferWallItem>(OfferWallPrefab,
                    StoreIAPTabType.PremiumCurrency, scrollerGroup);
                _premiumCurrencyItems.Add(offerWallItem);
                offerWallItem.RewardType = "Premium"; 
            }
            else if (itemID == "EnergyExtensionPurchaseBonusInfo")
            {
                IAPUIEnergyPurchaseBonusInfoItem energyPurchaseBonusInfoItem = InstantiateItemToScrollView<IAPUIEnergyPurchaseBonusInfoItem>(EnergyExtensionPurchaseBonusPrefab,
                    StoreIAPTabType.SecondaryCurrency, scrollerGroup);
                _premiumCurrencyItems.Add(energyPurchaseBonusInfoItem);
            }
            else
            {
                // A product row is created with CreatePrefab and configured by
                // PurchaseStoreItem.Setup, whose return value is the item added to the list. The
                // image comes from the "IAPparts" atlas, named by the store item, and the price
                // string comes from the billing item.
                GameObject iapPackGO = CreatePrefab(IAPPremiumCurrencyPrefab, scrollerGroup.transform);

                string storeItemID = iapStoreDict[IAPStoreItemType.PremiumCurrency].IdToItemNameMap[itemID];
                var storeItem = GameStateManager.Instance.tuning.prices.IAPStoreItems[storeItemID];
                
                PurchasableItem item = Unibiller.GetPurchasableItemByLocalId(itemID);
                Sprite itemSprite = SpriteAtlasResolver.GetSprite("IAPparts", storeItem.Image);

                var iapItem = iapPackGO.GetComponent<PurchaseStoreItem>().Setup(
                    this, 
                    CurrencyType.Premium,
                    item,
                    item.localizedPriceString,
                    storeItem,
                    itemSprite);
      
                _premiumCurrencyItems.Add(iapItem); 
            }
        }
    }

    private void SpawnSecondaryCurrencyItems()
    {
        IAPStoreDataDict iapStoreDict =
                GameStateManager.Instance.tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];

        // Same flow as the premium list, but reading StandardCurrency ids under the
        // SecondaryCurrency tab, with rewards tagged "Standard".
        string[] orderedIAPs = iapStoreDict[IAPStoreItemType.StandardCurrency].ItemsOrder.ToArray();
        int iapCount = orderedIAPs.Length;

        _standardCurrencyItems = new List<IAPUIItem>();

        GameObject scrollerGroup = _storeTabs.Find(x => x._tabType == StoreIAPTabType.SecondaryCurrency)._scrollerGroup;

        for (int iapIndex = 0; iapIndex < iapCount; iapIndex++)
        {
            string itemID = orderedIAPs[iapIndex];

            if (itemID == "RewardedVideo")
            {
                IAPUIRewardedVideoItem rewardedVideoItem = InstantiateItemToScrollView<IAPUIRewardedVideoItem>(RewardedVideoPrefab,
                StoreIAPTabType.SecondaryCurrency, scrollerGroup);
                _standardCurrencyItems.Add(rewardedVideoItem);
                rewardedVideoItem.RewardType = "Standard";               
            }
            else if (itemID == "OfferWall")
            {
                IAPUIOfferWallItem offerWallItem = InstantiateItemToScrollView<IAPUIOfferWallItem>(OfferWallPrefab,
                    StoreIAPTabType.SecondaryCurrency, scrollerGroup);
                _standardCurrencyItems.Add(offerWallItem);             
                offerWallItem.RewardType = "Standard";                
            }
            else if (itemID == "EnergyExtensionPurchaseBonusInfo")
            {
                IAPUIEnergyPurchaseBonusInfoItem energyPurchaseBonusInfoItem = InstantiateItemToScrollView<IAPUIEnergyPurchaseBonusInfoItem>(EnergyExtensionPurchaseBonusPrefab,
                    StoreIAPTabType.SecondaryCurrency, scrollerGroup);
                _premiumCurrencyItems.Add(energyPurchaseBonusInfoItem);
            }
            else
            {
                GameObject iapPackGO = CreatePrefab(IAPSecondaryCurrencyPrefab, scrollerGroup.transform); 
                
                PurchasableItem item = Unibiller.GetPurchasableItemByLocalId(itemID);
                string storeItemID = iapStoreDict[IAPStoreItemType.StandardCurrency].IdToItemNameMap[itemID];
                var storeItem = GameStateManager.Instance.tuning.prices.IAPStoreItems[storeItemID];
                Sprite itemSprite = SpriteAtlasResolver.GetSprite("IAPparts", storeItem.Image);

                var iapItem = iapPackGO.GetComponent<PurchaseStoreItem>().Setup(
                    this, 
                    CurrencyType.Standard,
                    item,
                    item.localizedPriceString,
                    storeItem,
                    itemSprite);
                
                _standardCurrencyItems.Add(iapItem);

            }
        }
    }

    private void SpawnCardPackItems()
    {
        // Creates one card pack view per PackItemsOrder entry. Each view gets that entry plus the
        // whole NewCardPackStoreItems collection through JoinedCardPack.InitializeData.
        var cardPackData = GameStateManager.Instance.tuning.prices.CardPackStore.NewCardPackStoreItems;

        GameObject scrollerGroup = _storeTabs.Find(x => x._tabType == StoreIAPTabType.CardPacks)._scrollerGroup;

        int cardPackCount = cardPackData.Count;

        _cardPackItems = new List<IAPUIItem>();
        List<CardPackJoinedData> OrderedList = GameStateManager.Instance.tuning.prices.CardPackStore.PackItemsOrder;
        for (int cardPackIndex = 0; cardPackIndex < OrderedList.Count; cardPackIndex++)
        {
            GameObject display;
            // With exactly one entry, the pack goes under SingleCardParent. With two or more, all
            // go into the scroller group.
            display = CreatePrefab(CardPackPrefab, OrderedList.Count > 1 ? scrollerGroup.transform : SingleCardParent);

            display.GetComponent<JoinedCardPack>().InitializeData(OrderedList[cardPackIndex], cardPackData, this);
            packs.Add(display.GetComponent<JoinedCardPack>());
        }

        // The scroll bar is hidden only for a single pack. With zero entries, no pack is created
        // and the scroll bar is left unchanged.
        if (OrderedList.Count == 1)
        {
            scrollBar.SetActive(false);
        }
    }
    private void Awake()
    {
        //pre-spawn 3 StoreOfferViewModel for now. allow growth as needed.
        ObjectPool.CreatePool(StoreOfferPrefab, new ObjectPool.LifetimeRules()
        {
            poolSize = 3,
            spawnAsActive = true,
            prefabOnCreate = StoreOfferViewModel.sOnOfferCreate,
            prefabOnSpawn = StoreOfferViewModel.sOnOfferSpawn,
            prefabOnRecycle = StoreOfferViewModel.sOnOfferRecycle,
        });

        base.Awake();
    }

    private IEnumerator SpawnSpecialOffers()
    {
        // Clears the scroller and waits for end of frame. It then spawns one pooled view per
        // active offer from the injected offer model, waits again, and hands the views to the
        // scroller starting at index 0.
        StoreOfferScroller.Terminate();
        yield return new WaitForEndOfFrame();

        List<IStoreOffer> offers = InterfaceInjector.GetInterface<IStoreOfferModel>().GetActiveOffers();
        _StoreOfferViewModels = new List<StoreOfferViewModel>();

        for (int i = 0; i < offers.Count; ++i)
        {
            // Ensure we have at least one SOVM free to use in the pool.
            if (!ObjectPool.GetAllOfType<StoreOfferViewModel>().Any(x => !x.gameObject.activeSelf))
            {
                // Adds one instance when no pooled view is inactive. For example, with 3 free
                // views and 4 offers, the fourth iteration grows the pool to 4.
                ObjectPool.SpawnForPool(StoreOfferPrefab, null);
            }

            StoreOfferViewModel viewModel = StoreOfferPrefab.Spawn<StoreOfferViewModel>();
            viewModel.Setup(offers[i]);

            // Scale and position are reset on every spawn, so each view starts at unit scale and
            // the local origin.
            viewModel.gameObject.transform.localScale = Vector3.one;
            viewModel.gameObject.transform.localPosition = Vector3.zero;

            _StoreOfferViewModels.Add(viewModel);
        }

        GameObject[] prefabs = _StoreOfferViewModels.Select(x => x.gameObject).ToArray();
        yield return new WaitForEndOfFrame();

        // The scroller is initialized one frame after the views are spawned and set up, with their
        // GameObjects in offer order.
        StoreOfferScroller.Initialize(new ScrollerDataSource(prefabs), 0);

        // The Specials tab button stays interactable only while at least one offer is active.
        EnableTabButton(StoreIAPTabType.Specials, (offers.Count > 0));
    }

    private GameObject CreatePrefab(GameObject prefab, Transform parent)
    {
        // Parented with worldPositionStays false, so the instance keeps its prefab-local layout
        // under the new parent.
        GameObject instance = Instantiate(prefab) as GameObject;
        instance.RectTransform().SetParent(parent, false);

        return instance;
    }

    #region Instantiation methods
    /// <summary>
    /// Instantiate the perfab and adds the IAP item components
    /// </summary>
    /// <typeparam name="T">The type of the store item to be instantiated</typeparam>
    private T InstantiateItemToScrollView<T>(GameObject cardPrefab, StoreIAPTabType cardType, GameObject scrollerHolder) where T : IAPUIItem
    {     
        // Adds the T component at runtime, initializes it with the tab type, and routes the
        // prefab's Button clicks to IAPItemClicked, so the prefab must carry a Button. SetParent
        // here keeps world position, which is why scale and position are reset right after.
        GameObject cardInstance = (GameObject) Instantiate(cardPrefab);

        cardInstance.transform.SetParent(scrollerHolder.transform);
        cardInstance.transform.localScale = Vector3.one;
        cardInstance.transform.localPosition = Vector3.zero;

        T iapItem = cardInstance.AddComponent<T>();
        iapItem.Initialize(this, cardType);
        Button btn = cardInstance.GetComponent<Button>();
        btn.onClick.AddListener(
        () =>
        {
            IAPItemClicked(iapItem);
        });

        return iapItem;
    }
    #endregion

    //Explicitly for tutorial to purchase silver defender pack and advance onboarding.
    #region Tutorial Helpers
    bool isTutorialPack;

    public void TutorialPurchasePack()
    {
        // Sets the flag read by ShowReward, so that screen continues to GotoLadderScreen. It then
        // buys through the first card pack with a tutorial id.
        isTutorialPack = true;
        packs[0].TutorialPurchase("Tutorial_SilverDefender");
    }
    #endregion

    #region Tab button control

    private void EnableTabButton(StoreIAPTabType tabType, bool enable)
    {
        // Looks the tab entry up by type; List.Find returns null when no entry matches.
        StoreTab tab = _storeTabs.Find(x => x._tabType == tabType);
        tab._button.GetComponent<Button>().interactable = enable;
    }

    #endregion

    #region Purchase flow
    
    public void ShowReward(GeneralReward reward)
    {
        // Captured now because the continue action runs later, after the rewards screen has been
        // shown.
        Scenes currentScene = ScreenManager.Instance.CurrentScreen;
        System.Action NextScreen = () =>
        {
            // Refresh the store (card packs update etc)
            ScreenManager.Instance.ShowScreen(currentScene, UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT);
        };

        if(isTutorialPack)
        {
            // Cleared at once, so only this purchase is rerouted to the ladder screen.
            isTutorialPack = false;
            NextScreen = GotoLadderScreen;
        }

        // The rewards screen's continue action runs the chosen next screen, raises a currency sync
        // event, then sends a card adzone event by card count. One card sends
        // PremiumCardPurchased; more than one sends PremiumCardpackPurchased with NumCards
        // attached; null or empty cards send nothing.
        ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>(
            UIScreen.DEFAULT_TRANSITION_IN,
            UIScreen.DEFAULT_TRANSITION_OUT,
            screen =>
            {
                UIScreen_GeneralRewards.SetupParams setup = new UIScreen_GeneralRewards.SetupParams();
                setup.NextScreen = () =>
                {                    
                    NextScreen();

                    EventManager.Raise<SyncCurrencyEvent>(new SyncCurrencyEvent());

                    if (reward.PlayerCards != null)
                    {
                        if (reward.PlayerCards.Count == 1)
                        {
                            var adzoneEvt = "client.adzone.PremiumCardPurchased";
                            Analytics.SendEventWithDefaults(adzoneEvt);
                        }
                        else if (reward.PlayerCards.Count > 1)
                        {
                            var adzoneEvt = "client.adzone.PremiumCardpackPurchased";

                            Analytics.AddEventDataInt("NumCards", reward.PlayerCards.Count);
                            Analytics.SendEventWithDefaults(adzoneEvt);
                        }
                    }
                };

                setup.Rewards.Add(reward);

                screen.Setup(setup);
            });
    }    

    public void IAPItemClicked(IAPUIItem item)
    {
        // The top menu is locked in both branches. The purchase callbacks unlock it again.
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.NonInteractive);
        Debug.Log("Selected : " + item.gameObject, item.gameObject, "IAPItem");

        if (!PurchaseManager.Instance.TranscationPending)
        {
            // Registered with false so RegisterPurchaseListeners doesn't call StartTransaction
            // itself; PerformTransaction on the item follows.
            RegisterPurchaseListeners(false);
            item.PerformTransaction();

            //play audio
            PlayIAPItemClickedAudio(item.TabType);
        }
        else
        {
            Debug.Log("Ignored click, transaction pending", "IAPItem");
        }
    }

    private void OnPurchaseSuccess(GeneralReward reward)
    {
        // Each outcome unhooks all four listeners first, so they don't fire again for a later
        // transaction, then unlocks the top menu.
        UnRegisterPurchaseListeners();
        ShowReward(reward);
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.Interactive);
    }

    private void OnPurchaseCancelled()
    {
        UnRegisterPurchaseListeners();
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.Interactive);
    }
    
    private void OnPurchaseFailed()
    {
        UnRegisterPurchaseListeners();
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, UIOverlay_TopMenu.ButtonState.Interactive);
    }

    // Regardless of the way the transaction was kicked off, ensure that the right set of events are registered.
    private void RegisterPurchaseListeners(bool startTransaction = true)
    {
        // With the default true, it also starts a transaction without an item. onFinished shares
        // the cancel handler, so a finished transaction also unhooks listeners and unlocks the top
        // menu. Each registration needs a matching UnRegisterPurchaseListeners, or the handlers
        // stack and fire once per registration.
        if(startTransaction)
        {
            PurchaseManager.Instance.StartTransaction();
        }

        PurchaseManager.Instance.onCancelled += OnPurchaseCancelled;
        PurchaseManager.Instance.onFinished += OnPurchaseCancelled;
        PurchaseManager.Instance.onFailed += OnPurchaseFailed;
        PurchaseManager.Instance.onPurchased += OnPurchaseSuccess;
    }

    private void UnRegisterPurchaseListeners()
    {
        // Removes the same four handlers added in RegisterPurchaseListeners, including the cancel
        // handler bound to onFinished.
        PurchaseManager.Instance.onCancelled -= OnPurchaseCancelled;
        PurchaseManager.Instance.onFinished -= OnPurchaseCancelled;
        PurchaseManager.Instance.onFailed -= OnPurchaseFailed;
        PurchaseManager.Instance.onPurchased -= OnPurchaseSuccess;
    }
    #endregion
}
