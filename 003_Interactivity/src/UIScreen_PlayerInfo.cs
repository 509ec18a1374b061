/*
 * Runs the player info screen, which shows the user's player cards in a scroller and enables the
 * train, combine, swap and delete buttons for the highlighted card. Highlight changes go through
 * OnSelectedCardChange, which stores the card in _selectedCard and in the cached setup model and
 * then recomputes each button's interactable state from the team's lineup and inventory. The
 * upgrade buttons dock the selected card on a separate proxy on the transition canvas and open the
 * upgrade screen with it. Delete asks for confirmation, removes the card and sends a sell
 * transform. The scroller is filled once the previous screen has transitioned out and emptied when
 * this screen transitions out.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ZendaTro;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;

using dalnevex.soccer;

public class UIScreen_PlayerInfo : UIScreen
{
    [SerializeField]
    private CardScroller cardScroller;

    [SerializeField]
    private CardProxy cardProxy;

    [SerializeField]
    private Button BTN_Train;

    [SerializeField]
    private Button BTN_Combine;

    [SerializeField]
    private Button BTN_Swap;

    [SerializeField]
    private Button BTN_Delete;

    [SerializeField]
    private TextMeshProUGUI TXT_Train;

    [SerializeField]
    private TextMeshProUGUI TXT_Evolve;

    [SerializeField]
    private TextMeshProUGUI TXT_Swap;

    [SerializeField]
    private TextMeshProUGUI TXT_Delete;

    [SerializeField]
    private TextMeshProUGUI NumOfCards;

    [SerializeField]
    private GameObject sortByPopup;

    [SerializeField]
    private TextMeshProUGUI sortByTypeText;

    /// <summary>
    /// The card currently treated as selected; UpateSelectedCard keeps it in step with the cached
    /// SetupParams.Card.
    /// </summary>
    PlayerCardView _selectedCard;

    protected override void Awake()
    {
        base.Awake();
        // Every highlight change in the scroller re-runs the button checks.
        cardScroller.OnHighlightItem.AddListener(OnCardHighlighted);
    }

    private void HideSortByPopup()
    {
        Animator anim = sortByPopup.GetComponent<Animator>();
        anim.SetBool("Shown", false);
    }

    public override void BackButtonSelected()
    {
        ScreenManager sManager = ScreenManager.Instance;

        // When arriving from the store, back goes to the play mode screen instead of following the
        // default back behaviour.
        if(sManager.PreviousScene == Scenes.Store)
        {
            sManager.GoBackToScreen(Scenes.PlayMode);
        }
        else
        {
            base.BackButtonSelected();
        }
    }

    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen(Scenes.Main);
    }

    public void BTN_Train_OnClick()
    {
        StartCoroutine(TransitionToUpgradeScreen(UpgradeScreenType.Train));
    }

    public void BTN_Combine_OnClick()
    {
        StartCoroutine(TransitionToUpgradeScreen(UpgradeScreenType.Combine));
    }

    public void BTN_Swap_OnClick()
    {
        StartCoroutine(TransitionToUpgradeScreen(UpgradeScreenType.Swap));
    }

    /// <summary>
    /// First snaps the scroller onto the highlighted card, scales the selected card to the medium
    /// card size over 0.25 seconds, and forces a refresh if its scroll item only does minimal
    /// updates. The card is then released from its scroller proxy and docked on cardProxy, which is
    /// moved to the transition helper canvas. The upgrade screen's setup lambda receives the screen
    /// type and the same card.
    /// </summary>
    private IEnumerator TransitionToUpgradeScreen(UpgradeScreenType screenType)
    {

        cardScroller.ScrollToIndex(cardScroller.HighlightedIndex, true);

        float cardScale = PlayerCardView.GetCardScale(CardTypes.CardSize.Medium);

        Tweens.TweenScale(this, _selectedCard.gameObject, 0.25f, new Vector3(cardScale, cardScale, 1.0f));

        // The card's current parent is its scroller proxy; the card is released from that proxy
        // before being docked on cardProxy.
        CardProxy currentProxy = _selectedCard.transform.parent.GetComponent<CardProxy>();

        CardScrollItemBehavior cardScrollItemBehavior = currentProxy.GetComponent<CardScrollItemBehavior>();

        if (cardScrollItemBehavior.MinimalUpdate)
            _selectedCard.ForceRefresh();

        currentProxy.ReleaseDockedCard();
        ScreenManager.Instance.ReparentGameObjectToTransitionHelperCanvas(cardProxy.gameObject, true);
        cardProxy.DockCard(_selectedCard);

        AudioController.Play("GenCardToFG");

        ScreenManager.Instance.ShowScreen<UIScreen_Upgrade>(UIScreen.DEFAULT_TRANSITION_IN, "UI_PlayerInfo_UpgradeSelected", (UIScreen_Upgrade upgradeScreen) =>
        {
                var setupParams = new UIScreen_Upgrade.SetupParams();
                setupParams.ScreenType = screenType;
                setupParams.Card = _selectedCard;
                upgradeScreen.Setup(setupParams);
        }, true, false, PreviousScreenBehaviour.Add);

        // The single yield only makes this method a coroutine; all the work happens before it.
        yield return null;

    }

    public void BTN_Delete_OnClick()
    { 
       // The deletion runs only when YES is pressed. It takes the highlighted card's data, removes
       // the card from the scroller, and sells that single id as a Player item through the
       // transform API. It then refreshes the highlight, the buttons and the card count. NO
       // registers no action.
       ModalDialogManager.Instance.QueueDialog((UI_Modal_Dialog messageOverlay) =>
        {
            var title = LocalizationManager.GetTermTranslation("Message Boxes/DELETE_PLAYER_TITLE");
            var text = LocalizationManager.GetTermTranslation("Message Boxes/DELETE_PLAYER_TEXT");

            messageOverlay.Setup(title, text);

            messageOverlay.RegisterButton("YES", UI_Modal_Dialog.ButtonAlign.AlignVertical, delegate () {
                
                var data = cardScroller.HighlightedCard.GetPlayerData();

                cardScroller.RemoveCard(data);

                var playerData = new TransformApi.SellCardParams();
                playerData.cardsToSellDict = new SortedDictionary<string, InventoryItemType> ();
                playerData.cardsToSellDict.Add (data._id, InventoryItemType.Player);

                dalnevex.soccer.Manager<GameStateManager>.Instance.DoTransformWithResult(TransformApi.SellCards, playerData);

                //forces a reset to clear out the empty player card
                cardScroller.ForceUpdate();
                OnCardHighlighted();
                RefreshNumOfCards();
            }, null, 0.1f, null, false);

            messageOverlay.RegisterButton("NO", UI_Modal_Dialog.ButtonAlign.AlignVertical, null, null, 0.1f, null, true);
        }, "DialogDeletePlayer");
    }

    public override void OnTransitionOutComplete()
    {
        // Empties the scroller and forgets the selected card, which also clears it in the cached
        // model.
        cardScroller.Terminate();
        UpateSelectedCard(null);
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        // The card passed in by the opening screen becomes the selected card.
        var playerModel = (SetupParams)model;
        if (playerModel != null)
        {
            UpateSelectedCard(playerModel.Card);
        }
    }

    private void UpateSelectedCard(PlayerCardView card)
    {
        _selectedCard = card;
        // Writing the card back to the cached model keeps any reused setup pointing at the current
        // card.
        var setupParams = GetCachedModel<SetupParams>();
        if (setupParams != null)
        {
            setupParams.Card = card;
        }
    }

    protected override void OnPreTransitionIn()
    {
        base.OnPreTransitionIn();
        RefreshNumOfCards();
    }

    private void RefreshNumOfCards()
    {
        if (NumOfCards != null)
        {
            var team = GameStateManager.Instance.GetMyTeamData();
            int numCards = team.lineup.players.Count + team.inventory.players.Count;                
            // Example: 5 lineup players and 12 inventory players show "17/100". The total shown is
            // fixed at 100 here.
            NumOfCards.text = string.Format("{0}/{1}", numCards, 100);
        }
    }

    public override IEnumerator Initialize()
    {
        // Combine and swap start enabled; OnSelectedCardChange then sets all four buttons for the
        // current selected card.
        BTN_Combine.interactable = true;
        BTN_Swap.interactable = true;

        TXT_Train.text = LocalizationManager.GetTermTranslation("Buttons/Upgrade_Train");
        TXT_Evolve.text = LocalizationManager.GetTermTranslation("Buttons/Upgrade_Evolve");
        TXT_Swap.text = LocalizationManager.GetTermTranslation("Buttons/Upgrade_Swap");
        TXT_Delete.text = LocalizationManager.GetTermTranslation("Buttons/Upgrade_Delete");

        OnSelectedCardChange(_selectedCard);

        // Moves cardProxy under the scroller if it is elsewhere, such as after being reparented
        // for an upgrade transition, and restores its scale.
        if (cardProxy.transform.parent != cardScroller.transform)
        {
            cardProxy.transform.SetParent(cardScroller.transform, false);
            cardProxy.transform.localScale = Vector3.one;
        }

        var rt = cardProxy.RectTransform();
        // Places the proxy Screen.height units up from its anchor until a card is docked on it.
        rt.anchoredPosition3D = new Vector3(0.0f, Screen.height, 0.0f);

        UpdateSortByTitle();

        yield return base.Initialize();
    }

    public override void OnPreviousScreenTransitionedOut()
    {
        // The selected card's data becomes the highlight target. A pooled card is returned to the
        // card manager before the scroller is rebuilt from all of the user's players.
        GameStateProxy gameState = GameStateManager.Instance.GetGameStateProxy(TeamType.User);
        IEnumerable<PlayerData> players = from x in gameState.players.All select x;
        PlayerData highlightedData = null;
        if (_selectedCard != null)
        {
            highlightedData = _selectedCard.GetPlayerData();

            if(dortelor.tech.ObjectPool.ObjectPool.PrefabExists(_selectedCard))
            {
                CardManager.Instance.ReturnCard(_selectedCard);
            }
        }
        
        cardScroller.Initialize(players, highlightedData);        
    }

    /// <summary>
    /// The sortType string must match a CardScroller.SortType name, or Enum.Parse throws. Choosing
    /// the same type again flips the order. A new type starts descending for Rank and Level and
    /// ascending for every other type, and only a new type updates the title. Example: choosing
    /// Level while sorted by Level descending switches to ascending.
    /// </summary>
    public void OnSortButtonClicked(string sortType)
    {
        var newSortType = (CardScroller.SortType)System.Enum.Parse(typeof(CardScroller.SortType), sortType);

        if(cardScroller.GetSortType() == newSortType)
        {
            var currentOrder = cardScroller.GetSortOrder();
            cardScroller.SetSortOrder(currentOrder == CardScroller.SortOrder.Ascending ? CardScroller.SortOrder.Decending : CardScroller.SortOrder.Ascending);
        }
        else
        {
            var order = newSortType == CardScroller.SortType.Rank || newSortType == CardScroller.SortType.Level ? CardScroller.SortOrder.Decending : CardScroller.SortOrder.Ascending;

            cardScroller.SetSortType(newSortType, order);
            UpdateSortByTitle();
        }

        UpateSelectedCard(cardScroller.HighlightedCard);
    }

    public void UpdateSortByTitle()
    {
        var newSortType = cardScroller.GetSortType().ToString();
        // The title reads "<SortBy_Title>: <SortBy_Type>" from the Buttons category, with the type
        // key built from the enum name, for example SortBy_Rank.
        sortByTypeText.text = string.Format("{0}: {1}", LocalizationHelper.Localize("SortBy_Title", "Buttons"), LocalizationHelper.Localize("SortBy_" + newSortType, "Buttons"));
    }

    public void OnCardHighlighted()
    {
        OnSelectedCardChange(cardScroller.HighlightedCard);
    }

    /// <summary>
    /// Builds lists of lineup and inventory players that leave out the selected one, so no button
    /// check compares the card with itself.
    /// </summary>
    private void OnSelectedCardChange(PlayerCardView playerCard)
    {
        UpateSelectedCard(playerCard);

        GameStateManager gsInstance = GameStateManager.Instance;
        GameStateProxy gameState = gsInstance.GetGameStateProxy(TeamType.User);
        TeamData team = gameState.userTeam;
        var selectedCardPData = playerCard.GetPlayerData();

        var isInLineup = team.IsPlayerInLineup(selectedCardPData._id);

        var allPlayersInTeam = new List<PlayerData>();
        var playersInLineup = new List<PlayerData>();
        var playersInInventory = new List<PlayerData>();

        foreach (var id in team.lineup.players)
        {
            if (id == selectedCardPData._id)
                continue;

            playersInLineup.Add(gameState.players[id]);
        }

        foreach (var id in team.inventory.players)
        {
            if (id == selectedCardPData._id)
                continue;

            playersInInventory.Add(gameState.players[id]);
        }

        allPlayersInTeam.AddRange(playersInLineup);
        allPlayersInTeam.AddRange(playersInInventory);

        // Swap -- Check if there's someone you can swap with
        var canSwap = false;
        // Swap is enabled if any other player on the team passes TeamInfo.CanSwapPlayers with the
        // selected card.
        canSwap = allPlayersInTeam.Find(iData => TeamInfo.CanSwapPlayers(team, iData, selectedCardPData)) != null;
        BTN_Swap.interactable = canSwap;

        // Train -- Check if there's at least one player in your inventory and the selected player is below max level for rank
        PlayerLevelsData playerLevelData = gsInstance.tuning.playerlevels;
        // The card's rank indexes the card pack player table used for the level cap check.
        // Training also needs at least one other player in the inventory.
        var playerCardGenData = gsInstance.tuning.cardpacks.Cards.Player[selectedCardPData.rank];
        var canTrain = !selectedCardPData.IsPlayerAtMaxLevelForRank(playerLevelData, playerCardGenData) && playersInInventory.Count > 0;
        BTN_Train.interactable = canTrain;

        // Combine -- Check if you have a card you can combine with the selected card.
        var templateId = selectedCardPData.templateId;
        // Combine is enabled if any other player on the team can be evolved with the selected
        // card, given the lineup ids.
        var canEvolve = allPlayersInTeam.Find(iData => Evolution.CanEvolePlayer(selectedCardPData, iData, team.lineup.players)) != null;
        BTN_Combine.interactable = canEvolve;

        // Delete is enabled only for cards that are not in the lineup.
        var canDelete = !isInLineup;
        BTN_Delete.interactable = canDelete;
    }

    /// <summary>
    /// Setup model that carries the card to show; its Id is always "PlayerInfoSetupParams".
    /// </summary>
    public class SetupParams : IModel
    {
        public PlayerCardView Card;

        public SetupParams(PlayerCardView card)
        {
            Card = card;
            Id = "PlayerInfoSetupParams";
        }

        public string Id { get; set; }
    }
}
