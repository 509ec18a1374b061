/*
 * Shows one country card set in the catalog: a header with the flag, the localized name and the
 * collected count, a three-row scrolling grid of mini cards for the set's players, and the set's
 * completion reward behind a lock. Setup passes a SetupParams into OnSetup. OnSetup clears and
 * hides the previous cards, fills the header, docks the reward and player cards into pooled
 * proxies and sizes the scroll content. The next and previous buttons run a coroutine that plays
 * an out animation, calls Setup for the neighbouring set (wrapping across countries) and plays an
 * in animation. After that coroutine, and after the screen's own transition in, a reward unlock
 * runs if the player owns every card in the set and has no reward recorded for it. The unlock
 * blocks global input, animates the lock, claims the reward through a game state transform and
 * opens the general rewards screen, whose continuation reopens this screen on the same set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using dalnevex.soccer;
using ZendaTro;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;

using TMPro;
using System.Linq;

public class UIScreen_Catalog_Team : UIScreen
{
	[SerializeField]
	private GameObject SmallCardProxyPrefab;

	[SerializeField]
	private List<CatalogTeamScrollerRowBehaviour> RowBehaviours;
	[SerializeField]
	private ScrollRect ScrollRectComp;

	// Setup Params
	[SerializeField]
	private Image IMG_Country;
	[SerializeField]
	private TextMeshProUGUI TMP_CountryName;
    [SerializeField]
    private TextMeshProUGUI TMP_CollectedAmount;
    [SerializeField]
    private CardProxy RewardCardProxy;
    [SerializeField]
    private CardProxyCatalogPresentation CardProxyCatalogPresentation;
    [SerializeField]
    private GameObject RewardCardGO;
    [SerializeField]
    private GameObject CurrencyRewardGO;
    [SerializeField]
    private Image IMG_Currency;
    [SerializeField]
    private TextMeshProUGUI TMP_CurrencyRewardAmount;

	private Country _country;
	private int _countrySet;

    [SerializeField]
    private RectTransform MainScrollerRectTransform;

    [SerializeField]
    private GameObject rewardLock;

    /// <summary>
    /// The pool only grows: proxies are spawned on demand and afterwards only hidden or emptied,
    /// never removed.
    /// </summary>
    private List<CardProxyCatalogCountry> _cardProxyList; // keeps track of the card proxys and their corresponding docked cardviews
	private Vector3 _scrollerDefaultPosition = new Vector3(70f,-6f,-6.6f);
	/// <summary>
	/// Shared by both docking paths; each one calls Reset before setting its own size, so values
	/// from the previous use do not carry over.
	/// </summary>
	private CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large);

	/// <summary>
	/// Stays set for the whole out, switch and in sequence, so a further next or previous click
	/// during it is ignored.
	/// </summary>
	private bool _isTransitioning;

    /// <summary>
    /// True from the start of a reward unlock until the rewards screen's continuation runs; while
    /// it is set, card taps do not open the presentation.
    /// </summary>
    private bool isAwarding = false;

	/// <summary>
	/// Model passed to Setup. Its defaults are Country.NONE and set -1, and every caller in this
	/// file sets both fields before calling Setup.
	/// </summary>
	public class SetupParams : IModel
	{
        public string Id { get; set; }
		public Country TeamCountry;
		public int CountrySet;

		public SetupParams()
		{
			Id = "CatalogTeamSetupParams";
			TeamCountry = Country.NONE;
			CountrySet = -1;
		}
	}
	
	protected override void Awake()
	{
		// The scroll rect stays disabled until the screen becomes visible.
		ScrollRectComp.enabled = false;
		_isTransitioning = false;
		_cardProxyList = new List<CardProxyCatalogCountry>();
		base.Awake();
	}

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		// The cast assumes the model is this screen's SetupParams.
		SetupParams setupParams = (SetupParams)model;
		_country = setupParams.TeamCountry;
		_countrySet = setupParams.CountrySet;

		// The old set's docked cards are returned and every pooled proxy is hidden, so proxies
		// that the new set does not reuse stay hidden.
		ClearAllCards();
		HideAllProxyCards();

		GameStateManager gsm = Manager<GameStateManager>.Instance;
		GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);

		// Set Texts and Stuff
		IMG_Country.sprite = SpriteAtlasResolver.GetSprite("MainGui", _country.ToString());
		string locCountry = LocalizationManager.GetTermTranslation("Countries/" + _country.ToString());
		string locCountrySet = gsm.tuning.playerdb.GetDisplayCountrySetIndex(_country, _countrySet);
		string countryName = locCountry;
		// The set suffix is added only for countries with more than one card set. For example, a
		// country with sets [3, 5] shows its name followed by the set's display index, while a
		// country with a single set shows just the name.
		bool multipleSets = gsm.tuning.playerdb.GetCardSetsForCountry(_country).Count > 1;
		if (multipleSets)
        {
            countryName = countryName + " " + locCountrySet;
        }
		TMP_CountryName.text = countryName;

        UpdateLockEnabledState();

        SetCollectedText();

		RectTransform scroller = ScrollRectComp.content.RectTransform();
		// Puts the scroll content back at a fixed position, so each set opens at the same scroll
		// position.
		scroller.anchoredPosition3D = _scrollerDefaultPosition;

		DockPlayerCards();
        // The content size comes from the set's total player count, not from how many proxies were
        // docked.
        SetScrollViewContentSize();
	}

	public void BTN_NextCountry_OnClick()
	{
		StartCoroutine(ToNextSet());
	}
    
	public void BTN_PrevCountry_OnClick()
	{
		StartCoroutine(ToPreviousSet());
	}

	/// <summary>
	/// Steps forward within the country's set list. Past the last set it moves to the first set of
	/// the next country, and past the last allowed country it wraps to country 0. For example, with
	/// sets [3, 5] and current set 5, index 1 becomes 2, which is not below the count of 2, so the
	/// next country is used.
	/// </summary>
	private void SwitchToNextSet()
	{
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		
		IList<int> cardSets = gsm.tuning.playerdb.GetCardSetsForCountry(_country);
		int currentSetIndex = cardSets.IndexOf(_countrySet);
		int nextSetIndex = currentSetIndex + 1;

		SetupParams setupParams = new SetupParams();

		if (nextSetIndex < cardSets.Count)
		{
            setupParams.TeamCountry = _country;
            setupParams.CountrySet = gsm.tuning.playerdb.GetCardSetsForCountry(_country)[nextSetIndex];
            Setup(setupParams);
		}
		else
		{
			int nextCountryIndex = (int)_country + 1;
			// The enum's last name is never chosen here; the highest country reached is at index
			// name count minus two.
			if(nextCountryIndex < System.Enum.GetNames(typeof(Country)).Length - 1) // subtract 1 for the NONE county stuff
			{
				Country nextCountry = (Country)nextCountryIndex;
				IList<int> nextCardSets = gsm.tuning.playerdb.GetCardSetsForCountry(nextCountry);
				setupParams.TeamCountry = nextCountry;
				setupParams.CountrySet = nextCardSets[0];
                Setup(setupParams);
			}
            else
            {
                Country newCountry = (Country)0;
                setupParams.TeamCountry = newCountry;
                setupParams.CountrySet = gsm.tuning.playerdb.GetCardSetsForCountry(newCountry)[0];
                Setup(setupParams);
            }
		}	
	}

	/// <summary>
	/// Mirrors SwitchToNextSet. It steps back one set, moves from a first set to the last set of
	/// the previous country, and from country 0 wraps to the country at enum count minus two, the
	/// same last country that the forward step allows.
	/// </summary>
	private void SwitchToPreviousSet()
	{
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		
		IList<int> cardSets = gsm.tuning.playerdb.GetCardSetsForCountry(_country);
		// IndexOf gives -1 when the current set is not in the list. In that case the forward step
		// lands on index 0, and this backward step moves to the previous country.
		int currentSetIndex = cardSets.IndexOf(_countrySet);
		int nextSetIndex = currentSetIndex - 1;

		SetupParams setupParams = new SetupParams();

		if (nextSetIndex >= 0)
		{
            setupParams.TeamCountry = _country;
            setupParams.CountrySet = gsm.tuning.playerdb.GetCardSetsForCountry(_country)[nextSetIndex];
            Setup(setupParams);
		}
		else
		{
			int nextCountryIndex = (int)_country - 1;
			if(nextCountryIndex >= 0)
			{
				Country nextCountry = (Country)nextCountryIndex;
				IList<int> nextCardSets = gsm.tuning.playerdb.GetCardSetsForCountry(nextCountry);
				int newIndex = nextCardSets.Count - 1;
				setupParams.TeamCountry = nextCountry;
				setupParams.CountrySet = nextCardSets[newIndex];
                Setup(setupParams);
			}
			else
			{
				Country newCountry = (Country)(System.Enum.GetValues(typeof(Country)).Length - 2);
				IList<int> nextCardSets = gsm.tuning.playerdb.GetCardSetsForCountry(newCountry);
				int newCardSetIndex = nextCardSets[nextCardSets.Count - 1];
				setupParams.TeamCountry = newCountry;
				setupParams.CountrySet = newCardSetIndex;
				Setup(setupParams);
			}
		}
	}

    /// <summary>
    /// The reward check runs only after the in animation has finished, so it applies to the newly
    /// shown set.
    /// </summary>
    private IEnumerator ToNextSet()
    {
        if (_isTransitioning)
        {
            yield break;
        }

        _isTransitioning = true;

        yield return StartCoroutine(_PlayAnimation("CountryChange_Out"));

        SwitchToNextSet();
        
        yield return StartCoroutine(_PlayAnimation("CountryChange_In"));

        TryRewardCardUnlock();

        _isTransitioning = false;
    }

    private IEnumerator ToPreviousSet()
    {
        if (_isTransitioning)
        {
            yield break;
        }

        _isTransitioning = true;

        yield return StartCoroutine(_PlayAnimation("CountryChange_Out"));

        SwitchToPreviousSet();
        
        yield return StartCoroutine(_PlayAnimation("CountryChange_In"));

        TryRewardCardUnlock();

        _isTransitioning = false;
    }

    /// <summary>
    /// Static, so it can be asked without an instance. It is true only when the player holds every
    /// card in the set and no reward is recorded for that set yet.
    /// </summary>
    public static bool GetCanUnlockRewardCard(Country country, int countrySet)
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        GameStateProxy gameStateProxy = gsm.GetGameStateProxy(TeamType.User);
        bool allCardsInSet = gsm.tuning.playerdb.DoesPlayerHaveAllCardsInSet(country, countrySet, gameStateProxy);
        bool hasReward = CardCatalogRewardState.HasReward(gameStateProxy, country, countrySet);
        return allCardsInSet && !hasReward;
    }
    
    private bool GetCanUnlockRewardCard()
	{
        return GetCanUnlockRewardCard(_country, _countrySet);
	}

    private void TryRewardCardUnlock()
    {
        if(GetCanUnlockRewardCard())
        {
            // The flag is set before the coroutine starts, so card taps are ignored from this
            // frame on.
            isAwarding = true;
            StartCoroutine(_PerformRewardCardUnlock());
        }
    }

    private IEnumerator _PerformRewardCardUnlock()
    {
        // Input stays off through the lock animation and the claim, and is turned back on just
        // before the rewards screen opens.
        ScreenManager.Instance.ToggleGlobalInput(false);

        // The screen animation is started first and the lock's own Animation plays alongside it;
        // the wait and loop below continue until both have ended.
        Coroutine routine = StartCoroutine(_PlayAnimation("Catalog_Team_UnlockReward"));

        rewardLock.animation.Play();
        yield return routine;
        
        while(rewardLock.animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        TransformApi.ClaimCardCatalogRewardParams rewardParams = new TransformApi.ClaimCardCatalogRewardParams
        {
            cardSet = _countrySet,
            country = _country
        };
        // The claim is applied before the reward entry is built; what is shown comes from the
        // country's completion-reward tuning, not from the transform.
        Manager<GameStateManager>.Instance.DoTransform<TransformApi.ClaimCardCatalogRewardParams>(TransformApi.ClaimCardCatalogReward, rewardParams);
        
        GeneralReward completionReward = Manager<GameStateManager>.Instance.tuning.cardcatalog.GetCompletionReward(_country);
        GeneralReward gr = new GeneralReward();
        // Card rewards take precedence over currency, and only the first template card ID is
        // shown.
        if(completionReward != null && completionReward.TemplateCardIDs != null)
        {
            gr.TemplateCardIDs = new List<string>();
            gr.TemplateCardIDs.Add(completionReward.TemplateCardIDs[0]);
            gr.Title = LocalizationManager.GetTermTranslation("Rewards/REWARDS_CATALOG_CARD_UNLOCK");
        }
        else if (completionReward != null && completionReward.Currency != null)
        {
            gr.Currency = completionReward.Currency;
            gr.Title = LocalizationManager.GetTermTranslation("Rewards/REWARDS_CATALOG_CURRENCY_ACQUIRED");
        }

        ScreenManager.Instance.ToggleGlobalInput(true);
        //throw up general reward screen
        ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT,
        (UIScreen_GeneralRewards screen) =>
        {
            UIScreen_GeneralRewards.SetupParams setupParams = new UIScreen_GeneralRewards.SetupParams();
            // When the player leaves the rewards screen, this screen is reopened on the same
            // country and set. That reopening runs OnSetup again, which refreshes the lock and the
            // count, and isAwarding is cleared so card taps work again.
            setupParams.NextScreen = () =>
            {
                ScreenManager.Instance.ShowScreen<UIScreen_Catalog_Team>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT,
                (UIScreen_Catalog_Team scrn) =>
                {
                    UIScreen_Catalog_Team.SetupParams teamParams = new UIScreen_Catalog_Team.SetupParams();
                    teamParams.TeamCountry = _country;
                    teamParams.CountrySet = _countrySet;
                    scrn.Setup(teamParams);
                });
                isAwarding = false;
            };
            setupParams.Rewards.Add(gr);

            screen.Setup(setupParams);
        });
    }

    public override void OnSceneBecameVisible()
    {
        ScrollRectComp.enabled = true;
        
        ScrollRectComp.transform.localScale *= 1;
        RewardCardProxy.transform.localScale *= 1;

        // Refreshes the count and the lock each time the screen becomes visible, for example when
        // returning from another screen.
        SetCollectedText();
        UpdateLockEnabledState();
    }

    public override void OnSceneBecameInvisible()
    {
        ScrollRectComp.enabled = false;
        // Docked cards are handed back while the screen is hidden; the next Setup docks them
        // again.
        ClearAllCards();
    }

    protected override void OnPreTransitionIn()
    {
        // Input stays off during the transition in and is turned back on in
        // OnTransitionInComplete.
        ScreenManager.Instance.ToggleGlobalInput(false);
        base.OnPreTransitionIn();
    }

    public override void OnTransitionInComplete()
    {
		// Input is re-enabled before the reward check; _PerformRewardCardUnlock turns input off
		// again if it starts.
        ScreenManager.Instance.ToggleGlobalInput(true);
		TryRewardCardUnlock();
    }

    /// <summary>
    /// Builds the grid from the set's full player list. Owned players get a docked mini card, and
    /// the others get a placeholder for their rank. Proxy i holds player i, so the grid follows the
    /// player list order.
    /// </summary>
    private void DockPlayerCards()
    {
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);
		List<CardCatalogPlayerData> playerList = gsm.tuning.playerdb.GetAllPlayersForCountry(_country, _countrySet);
		// The player's collection grouped by country, then by set, narrowed to the current pair.
		IList<CardCatalogPlayerData> ownedPlayers = gsm.tuning.playerdb.GroupPlayerTemplateIdsByCountry(playerProxy.collection.GetItems())[_country][_countrySet];

		DockReward();

        string rewardCardID = gsm.tuning.cardcatalog.GetTemplateCardRewardID(_country);
        // An empty ID means the country has no template card reward, so the grid is left
        // unchanged.
        if(rewardCardID != string.Empty)
        {
            PlayerData item = gsm.tuning.playerdb.CreatePlayerInstance(rewardCardID, null);
            // A rare reward card is removed from the grid, so it appears only in the reward slot.
            if(item.rank == ItemRank.RARE) // if it's a rare, remove it from the card grid
            {
                CardCatalogPlayerData card = playerList.Find((CardCatalogPlayerData player) => { return player.templateId == rewardCardID; });
                if(card != null)
                {
                    playerList.Remove(card);
                }
            }
        }

		// dock regular cards
		_initParams.Reset();
		_initParams.Size = CardTypes.CardSize.Mini;
		_initParams.PrefabType = CardTypes.CardPrefabType.Mini;
		_initParams.UseCountryTexture = true;
		for (int i = 0; i < playerList.Count; i++)
		{
			CardProxyCatalogCountry proxy = GetNextAvailableCardProxy(i);

			if(ownedPlayers.Contains(playerList[i]))
			{
				PlayerCardView cardView = proxy.DockTemplateCard(playerList[i].templateId, _initParams);
                // The docked card is scaled 15% above its docked size and its own events are
                // blocked.
                cardView.RectTransform().localScale *= 1.15f;
                cardView.BlockEvents(true);
			}
			else
			{
                proxy.ShowNonCollectedCard(playerList[i].rank);
			}
		}
    }
	
	private void DockReward()
	{
        // Both reward slots are hidden first, so a country with no completion reward shows neither
        // slot; card IDs take precedence over currency.
        RewardCardGO.SetActive(false);
        CurrencyRewardGO.SetActive(false);

		GameStateManager gsm = Manager<GameStateManager>.Instance;
        GeneralReward cumulativeFromLastComplete = gsm.tuning.cardcatalog.GetCompletionReward(_country);
        
        if(cumulativeFromLastComplete == null)
        {
            return;
        }

        if(cumulativeFromLastComplete.TemplateCardIDs != null)
        {
            string templateId = cumulativeFromLastComplete.TemplateCardIDs[0];
            _initParams.Reset();
            _initParams.Size = CardTypes.CardSize.Small;
            _initParams.UseCountryTexture = true;
            PlayerCardView cardView = RewardCardProxy.DockTemplateCard(templateId, _initParams);
			cardView.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
            RewardCardGO.SetActive(true);
        }
        else if(cumulativeFromLastComplete.Currency != null)
        {
            string premSprite = "currencypremium3";
            string secondSprite = "currencysecondary3";
            // Shows only the first currency entry with a non-zero amount. Premium uses the premium
            // sprite, and every other currency type uses the secondary one. For example, a reward
            // of premium 0 and secondary 50 shows 50 with the secondary sprite.
            foreach(var kvp in cumulativeFromLastComplete.Currency)
            {
                if(kvp.Value != 0)
                {
                    string sprite = (kvp.Key == CurrencyType.Premium) ? premSprite : secondSprite;
                    IMG_Currency.sprite = SpriteAtlasResolver.GetSprite("IAPparts", sprite);
                    TMP_CurrencyRewardAmount.text = kvp.Value.ToString();
                    break;
                }
            }
            CurrencyRewardGO.SetActive(true);
        }
	}

	/// <summary>
	/// Returns the pooled proxy at index, or spawns one when the pool is shorter. New proxies go to
	/// the rows in turn by index modulo 3, so index 4 goes to row 1. DockPlayerCards asks for
	/// indices in order from 0, so a spawned proxy always lands at position index.
	/// </summary>
	private CardProxyCatalogCountry GetNextAvailableCardProxy(int index)
	{
		if(_cardProxyList.Count > index)
		{
			return _cardProxyList[index];
		}
		else
		{
			CatalogTeamScrollerRowBehaviour row = RowBehaviours[index % 3];
			CardProxyCatalogCountry cProxy = row.SpawnCardProxy(SmallCardProxyPrefab, OnPlayerCardSelected);
			_cardProxyList.Add(cProxy);
			return cProxy;
		}
	}

    private void HideAllProxyCards()
    {
        _cardProxyList.ForEach((CardProxyCatalogCountry cProxy) => { cProxy.HideCard(); });
    }


	private void ClearAllCards()
	{
		// A ClearNewCardEvent with the template ID is raised for each collected card before that
		// card is returned; the reward slot's card is returned afterwards.
		_cardProxyList.ForEach((CardProxyCatalogCountry cProxy) 
		=>
		{
			if(cProxy.GetIsCardCollected())
            {
				EventManager.Raise(new ClearNewCardEvent() { TemplateId = cProxy.GetDockedPlayerCardView().GetTemplateID() });
            }
			cProxy.ReturnDockedCardToManager();
		});

        RewardCardProxy.ReturnDockedCardToManager();
	}

    private void OnPlayerCardSelected(PlayerCardView playerCard)
    {
        // Taps are ignored while a reward is being awarded.
        if(playerCard == null || isAwarding)
        {
            return;
        }
        CardProxyCatalogPresentation.StartPresentation(playerCard);
    }

	private void SetScrollViewContentSize()
	{
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		int numOfCards = gsm.tuning.playerdb.GetAllPlayersForCountry(_country, _countrySet).Count;

        float height = 360f; // 3 rows of cards
        // The width depends only on the set's player count: 28 or more players give 1200, and 27
        // players give 984.
        float width = (numOfCards >= 28) ? 1200f : 984f;
        MainScrollerRectTransform.sizeDelta = new Vector2(width,height);
	}

    private void SetCollectedText()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);
        int totalCards;
        int collectedCards;
        // The player database builds the display text; the total and collected counts it also
        // returns are not used here.
        TMP_CollectedAmount.text = gsm.tuning.playerdb.GetCardCollectedDisplayText(playerProxy, _country, _countrySet, out totalCards, out collectedCards);
    }

    private void UpdateLockEnabledState()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);
        bool hasReward = CardCatalogRewardState.HasReward(playerProxy, _country, _countrySet);
        // The lock is shown while no reward is recorded for the set and hidden once one is.
        rewardLock.SetActive(!hasReward);
    }

#region Debug stuff
    public void DEBUG_DockCardsIntoAllCardProxys()
    {
        StartCoroutine(__DEBUG_DockCardsIntoAllCardProxys());
    }

    /// <summary>
    /// Debug path: grants the player every card of the current set through a debug transform,
    /// rebuilds the screen, waits three seconds and then runs the reward check.
    /// </summary>
    private IEnumerator __DEBUG_DockCardsIntoAllCardProxys()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        List<CardCatalogPlayerData> allPlayers = gsm.tuning.playerdb.GetAllPlayersForCountry(_country, _countrySet);
        TransformApi.__DebugDebugCreatePlayersParams createPlayerParams = new TransformApi.__DebugDebugCreatePlayersParams
        {
            _templateIDs = new List<string>()
        };
        createPlayerParams._templateIDs.AddRange(allPlayers.Select(x=>x.templateId));

        string rewardCardID = gsm.tuning.cardcatalog.GetTemplateCardRewardID(_country);
        if(rewardCardID != string.Empty && createPlayerParams._templateIDs.Contains(rewardCardID))
        {
            if(allPlayers.Find((CardCatalogPlayerData players)=>{return players.templateId == rewardCardID;}) == null)
            {
                createPlayerParams._templateIDs.Remove(rewardCardID);
            }
        }

        gsm.DoTransform<TransformApi.__DebugDebugCreatePlayersParams>(TransformApi.__DebugCreatePlayers, createPlayerParams);
        SetupParams setupParams = new SetupParams();
        setupParams.TeamCountry = _country;
        setupParams.CountrySet = _countrySet;
        Setup(setupParams);

        yield return new WaitForSeconds(3);

        TryRewardCardUnlock();
    }
    
#endregion //Debug stuff
    
}
