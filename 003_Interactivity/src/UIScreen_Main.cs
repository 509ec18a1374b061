/*
 * Drives the main team screen, which shows the user's starting lineup as cards and adapts to one
 * of four modes: cup match, daily trophy, tournament or plain team management. The screen manager
 * calls OnSetup first, which picks the mode and stores any card just swapped in. Initialize then
 * docks lineup cards into slots, plays the swap-in animation and fills mode-specific widgets. The
 * transition-in and transition-out callbacks start and cancel the repeating timers for the trophy
 * countdown and for tournament polling. The Next button checks energy and the card limit, then
 * starts a mode-specific coroutine that leads through matchmaking into the pre-match flow.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using ZendaTro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dalnevex.soccer;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;

public class UIScreen_Main : UIScreen
{
	/// <summary>
	/// Model passed to Setup; the constructor leaves SwapCardView and OnSetupCB null, so callers
	/// set them afterwards only when a swap animation or post-setup callback is wanted.
	/// </summary>
	public class SetupParams : IModel
	{
        public string Id { get; set; }

		/// <summary>
		/// MainScreenState.Count here means keep whatever mode the screen already had (see
		/// OnSetup).
		/// </summary>
		public MainScreenState ScreenState;
		public PlayerCardView SwapCardView;
        public Action OnSetupCB;

        public SetupParams(MainScreenState screenState)
        {
            Id = "MainSetupParams";

            ScreenState = screenState;
            SwapCardView = null;
            OnSetupCB = null;
        }
	}

    /// <summary>
    /// Count is not a real mode; it serves as the "no change" value in SetupParams.
    /// </summary>
    public enum MainScreenState
    {
        CupMatch,
        DailyTrophy,
        Tournament,
        Manage,
        Count
    }

    [SerializeField] UnityEngine.UI.Button[] Buttons = null;
    /// <summary>
    /// Slot order matters: Awake casts each list index to TeamSlotType, and Initialize docks the
    /// i-th lineup player into the i-th slot.
    /// </summary>
    [SerializeField] List<CardSlotView> CardProxyList = null;
    [SerializeField] CardAnimationProxy AnimationProxy = null;
    [SerializeField] TextMeshProUGUI NextBtnText = null;
    [SerializeField] TextMeshProUGUI MyCardsBtnText = null;
    [SerializeField] TextMeshProUGUI CollectionBtnText = null;
    [SerializeField] TextMeshProUGUI CustomizeBtnText = null;
    [SerializeField] TextMeshProUGUI TeamName = null;
    [SerializeField] DailyTrophyView DailyTrophy = null;
    [SerializeField] CupModeView CupMode = null;

    [SerializeField] TextMeshProUGUI RecordText = null;
    [SerializeField] GameObject GoldenTrophyElement = null;
    [SerializeField] GameObject BronzeTrophyElement = null;

    [SerializeField] TeamRatingWidgetBehaviour TeamRating = null;
    [SerializeField] LogoShield logo = null;
    [SerializeField] BadgeIcon CardCatalogBadge = null;

    [SerializeField] GameObject PlayButton = null;
    [SerializeField] PlayButton PlayButtonEnergy = null;

    /// <summary>
    /// Slot whose card is animating out to the player info screen; OnTransitionOutComplete skips it
    /// when returning cards, because that card returns itself.
    /// </summary>
    CardProxy _selectedProxyCard = null;
    /// <summary>
    /// Card handed in by SetupParams for the swap-in animation; it is set in OnSetup and consumed
    /// and cleared in Initialize.
    /// </summary>
    PlayerCardView _swapPlayerCard = null;

    MainScreenState ScreenState = MainScreenState.Manage;
    /// <summary>
    /// Reused for every docked card; Initialize resets it and switches the size to Small before
    /// docking.
    /// </summary>
    CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large);
    Transform _cardParentTransform = null;

    /// <summary>
    /// Holds only the daily trophy match coroutine; the cup and tournament coroutines are started
    /// without being stored.
    /// </summary>
    Coroutine StartingMatch = null;

    public MainScreenState GetScreenState()
    {
        return ScreenState;
    }

    protected override void Awake ()
    {
        // index tracks the position in CardProxyList, so slot 0 maps to TeamSlotType value 0, and
        // so on.
        int index = 0;
        CardProxyList.ForEach(cardProxy =>
        {
            TeamSlotType slotType = (TeamSlotType)index;
            cardProxy.Card.Setup(OnCardSelected);
            // The reverse mapping yields the roles for a slot, and the first one supplies the
            // abbreviated role label under the card.
            cardProxy.PlayerRole.text = PlayerDefs.Mappings.PlayerRoleToTeamSlot.Reverse[slotType][0].ToLocString_AsAbbrev();
            index++;
        });

        GoldenTrophyElement.SetActive(false);
        BronzeTrophyElement.SetActive(false);
        base.Awake();
	}

    public override void BackButtonSelected()
    {
        Debug.Assert(ScreenManager.Instance.PreviousScene != Scenes.PlayerResults && ScreenManager.Instance.PreviousScene != Scenes.Upgrade,
            string.Format("Main's previous screen is {0} - this shouldn't be allowed - please see Alex!", ScreenManager.Instance.PreviousScene.ToString()));

        base.BackButtonSelected();
    }

    /// <summary>
    /// Reads the mode name from tutorial JSON and converts it to a MainScreenState before running
    /// the normal setup path.
    /// </summary>
    public override void TutorialSetup(JObject setupData)
    {
        MainScreenState screenState = StringToEnumValue.ToEnum<MainScreenState>(setupData.get<string>("ScreenState", "QuickPlay"));
        Setup(new SetupParams(screenState));
    }

    /// <summary>
    /// With no back target recorded, back navigation falls through to the play mode screen.
    /// </summary>
    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        SetupParams p = (SetupParams)model;
        // Count acts as "no change", so a setup that only carries a swap card or callback keeps
        // the current mode.
        if (p.ScreenState != MainScreenState.Count)
        {
            ScreenState = p.ScreenState;
        }

        // This is resolved after ScreenState is updated, so the play button shows the cost of the
        // new mode; Manage yields null here.
        MatchInfoData mistMatchData = GetMatchInfoData();
        PlayButtonEnergy.SetupPlayButton(mistMatchData);

        if (ScreenState == MainScreenState.Manage)
        {
            // Manage mode has nothing to play, so the play button is hidden there.
            this.PlayButton.SetActive(false);
        }
        else
        {
            this.PlayButton.SetActive(true);
        }

        // This only records the swap card; the animation happens later in Initialize, once cards
        // are docked.
        SetupSwap(p.SwapCardView);

        if (p.OnSetupCB != null)
        {
            p.OnSetupCB();
        }
    }

    /// <summary>
    /// Because the id is the mode name, each mode counts as a separate scene id for the screen
    /// manager.
    /// </summary>
    public override string GetSceneId()
    {
        return ScreenState.ToString();
    }

    public override string GetDisplayName()
    {
        switch (ScreenState)
        {
            case MainScreenState.DailyTrophy:
                // For the daily trophy, the name depends on the trophy type; with no trophy state
                // document it stays "DailyTrophy".
                DailyTrophyState dailyTrophyState = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User).GetDocument<DailyTrophyState>();
                string displayName = "DailyTrophy";
                if (dailyTrophyState != null)
                {
                    switch (dailyTrophyState.dailyTrophyType)
                    {
                        case DailyTrophyType.Intro:
                            displayName = "BeginnerTrophy";
                            break;
                        case DailyTrophyType.Pro:
                            displayName = "ProTrophy";
                            break;
                        default:
                            Debug.Assert(false, "Unsupported Daily Trophy Type: " + dailyTrophyState.dailyTrophyType);
                            break;
                    }
                }
                return displayName;
            case MainScreenState.Tournament:
                return "Events";
            case MainScreenState.CupMatch:
                return "Cups";
            case MainScreenState.Manage:
                return "Manage";
            default:
                Debug.Assert(false, "Unsupported Screen State: " + ScreenState);
                return ScreenState.ToString();
        }
    }
    
	public override IEnumerator Initialize ()
    {
        GameStateManager gsm = GameStateManager.Instance;
        GameStateProxy proxy = gsm.GetGameStateProxy(ZendaTro.TeamType.User);
		TeamData team = proxy.userTeam;

        // Keeps only the user's players who are in the current lineup.
        IEnumerable<PlayerData> activePlayerData = proxy.players.All.Select(x => x).
            Where(x => team.IsPlayerInLineup(x._id));

        // Sorting by role descending and then reversing gives ascending role order, so the lowest
        // role lands in slot 0.
        activePlayerData = activePlayerData.OrderByDescending(x => x.role).Reverse();

        List<string> activePlayersList = activePlayerData.Select(x => x._id).ToList();

        _initParams.Reset();
        _initParams.Size = CardTypes.CardSize.Small;

        // dock player to card slot
        for (int i = 0; i < CardProxyList.Count; i++)
        {
            // This assumes the lineup has at least as many players as there are slots; fewer would
            // run past the end of activePlayersList.
            CardProxyList[i].Card.DockCard( activePlayersList[i], _initParams);
        }

        // A swap card exists only when OnSetup was given one; the match is made by player id
        // against the cards just docked.
        if (_swapPlayerCard != null)
        {
            // Find which card proxy that was supposed to have a card docked (based on the player Id)
            CardProxy cardProxy = CardProxyList.Where(x => x.Card.GetDockedPlayerCardView().GetId() == _swapPlayerCard.GetId()).FirstOrDefault<CardSlotView>()?.Card;

            if (cardProxy != null)
            {
                // The slot's transform is saved so that OnCardSwapAnimationComplete can put the
                // animated card back under it.
                _cardParentTransform = cardProxy.transform;

                // Card was swapped for a new one. Animate them.
                AnimationProxy.Setup(cardProxy.GetDockedPlayerCardView(),
                    "Main_SwapCard_In");

                // this card is done from card manager's perspective - let pool go of it
                CardManager.Instance.ReturnCard(_swapPlayerCard);

                // Null out cached reference
                _swapPlayerCard = null;

                // cache off model for next show
                SetupParams p = GetCachedModel<SetupParams>();
                // Clearing the cached model keeps the swap animation from replaying the next time
                // this screen is shown from cache.
                p.SwapCardView = null;
            }
        }

        // Team Rating
        TeamRating.gameObject.SetActive(false);

        // Trophy
        DailyTrophy.Reset();
        CupMode.Reset();
        RecordText.text = string.Empty;

        MyCardsBtnText.text = LocalizationManager.GetTermTranslation("Buttons/Main_MyCards");
        CollectionBtnText.text = LocalizationManager.GetTermTranslation("Buttons/Main_Collection");
        CustomizeBtnText.text = LocalizationManager.GetTermTranslation("Buttons/Main_Customize");

        RecordText.text = string.Empty;
        switch (ScreenState)
        {
            case MainScreenState.DailyTrophy:
                // Activate may write the trophy win count into RecordText, which the team record
                // assignment further down then replaces.
                DailyTrophy.Activate (team, ref RecordText);
                break;
            case MainScreenState.Tournament:
                break;
            case MainScreenState.CupMatch:
                CupMode.Activate();
                break;
            case MainScreenState.Manage:
                break;
            default:
                Debug.Assert(false, "Unsupported Screen State: " + ScreenState);
                break;
        }

        // The rating widget stays hidden while the mode widgets are set up, then is shown and
        // filled from the user's game state.
        TeamRating.gameObject.SetActive (true);
        TeamRating.SetRatingLabelValue(gsm.GetGameStateProxy(ZendaTro.TeamType.User), true);
        RecordText.text = team.record.ToString();

        // The badge on the catalog button lights up when the badge manager reports new players.
        CardCatalogBadge.Set(BadgeManagerBehaviour.Instance.GetHaveNewPlayers());

		yield return base.Initialize();
    }
	/// <summary>
	/// Only stores the card; Initialize decides whether a matching slot exists and plays the
	/// animation.
	/// </summary>
	private void SetupSwap(PlayerCardView playerCardView)
	{
        _swapPlayerCard = playerCardView;
	}

    /// <summary>
    /// Runs when the swap-in animation ends; the animated card is the first child of AnimationProxy
    /// and goes back under the slot saved in Initialize.
    /// </summary>
    public void OnCardSwapAnimationComplete()
    {
        if (AnimationProxy.transform.childCount > 0)
        {
            Transform cardTransform = AnimationProxy.transform.GetChild(0);

            // Passing false keeps the local layout values, so the card fits its slot rather than
            // keeping its animation-space position.
            cardTransform.transform.SetParent(_cardParentTransform, false);
            _cardParentTransform = null;

            AudioController.Play("SwapPlayer");
        }
    }

    public void BTN_ToPlayerInfo_OnClick()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_PlayerInfo>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
    }

    /// <summary>
    /// A null card means no card is highlighted: every slot card tweens away and the player info
    /// screen opens without a selection.
    /// </summary>
    public void BTN_MyCards_OnClick()
    {
        // show player inventory screen
        OnCardSelected(null);
    }

    public void BTN_CardCatalog_OnClick()
    {
        ScreenManager.Instance.ShowScreen<UIScreen_Catalog_Countries>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
    }

    public void BTN_CustomizeTeam_OnClick()
    {
        // go to team customization
        ScreenManager.Instance.ShowScreen<UIScreen_Customize>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
    }

    /// <summary>
    /// Returns the match cost and energy data for the current mode: daily trophy from tuning, cup
    /// from the current cup's data, tournament from the selected tournament's snapshot. Manage
    /// returns null.
    /// </summary>
    MatchInfoData GetMatchInfoData()
    {
        GameStateManager gsm = GameStateManager.Instance;

        MatchInfoData retCost = null;
        switch (ScreenState)
        {
            case MainScreenState.DailyTrophy:
                retCost = gsm.tuning.dailytrophy.Setup.MatchInfo;
                break;
            case MainScreenState.CupMatch:
                CupViewModel cupVM = CupViewModel.Instance();
                string key = cupVM.GetCurrentCupKey();
                retCost = cupVM.GetCupData(key).Data.MatchInfo;
                break;
            case MainScreenState.Tournament:
                string tournamentId = TournamentManager.Instance().SelectedTournament.Id;
                retCost = gsm.tuning.tournament.TournamentDict[tournamentId].Snapshot.MatchCost;
                break;
            case MainScreenState.Manage:
                break;
            default:
                Debug.Assert(false, "Unsupported Screen State: " + ScreenState);
                break;
        }

        return retCost;
    }

    public void BTN_Next_OnClick()
    {
        // Input stays locked while the match starts; each early exit below turns it back on, and
        // otherwise OnTransitionOutComplete restores it when the screen leaves.
        ScreenManager.Instance.ToggleGlobalInput(false);

        MatchInfoData matchData = GetMatchInfoData();

        int energyCost = matchData.energyCost;
        GameStateManager gsm = GameStateManager.Instance;
        // For example, with an energy cost of 2 and too little energy of that type, the energy
        // dialog opens and no match starts.
        bool hasEnoughEnergy = EnergyData.CheckSufficientEnergy(gsm.GetGameStateProxy(ZendaTro.TeamType.User), matchData.energyType, energyCost);
    
		if (!hasEnoughEnergy) 
		{
            ModalDialogManager.Instance.ShowEnergyDialog(matchData.energyType);
            ScreenManager.Instance.ToggleGlobalInput(true);
			return;
		}

        // A team over its card limit cannot start a match until cards are dealt with in the
        // dialog.
        if (GameStateManager.Instance.GetMyTeamData().IsPlayerOverCardLimit())
        {
            ModalDialogManager.Instance.ShowCardLimitExceededDialog(null, null);
            ScreenManager.Instance.ToggleGlobalInput(true);
            return;
        }

        switch (ScreenState)
        {
            case MainScreenState.DailyTrophy:
                // Only the daily trophy plays the energy-bar deplete effect here; the 0.6 second
                // wait at the start of each match coroutine gives such effects time to play.
                ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().UI_EventEnergyBar.DoDepleteEffect(energyCost);
                StartingMatch = StartCoroutine (StartDailyTrophyMatch ());
                break;
            case MainScreenState.CupMatch:
                StartCoroutine (StartCupModeMatch());
                break;
            case MainScreenState.Tournament:
                StartCoroutine(StartTournamentMatch());
                break;
            default:
                Debug.Assert(false, "Unsupported Screen State: " + ScreenState);
                break;
        }
    }

	
	/// <summary>
	/// Opens the find-opponents overlay with a local matchmaker whose difficulty comes from tuning
	/// for the current trophy type; when it closes, the first match found becomes the pre-match
	/// opponent.
	/// </summary>
	private IEnumerator StartDailyTrophyMatch()
	{
        Debug.Assert(GameStateManager.Initialized);
        GameStateManager gsm = GameStateManager.Instance;

        yield return new WaitForSeconds (0.6f);

        // search for daily challenge
        ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, findOpponentsScreen =>
        {
            GameStateProxy proxy = gsm.GetGameStateProxy(ZendaTro.TeamType.User);
            DailyTrophyState state = proxy.GetDocument<DailyTrophyState>();
            // The difficulty is read once and reused both for the matchmaker and for the pre-match
            // setup, so the two agree.
            string diff = proxy.tuning.dailytrophy.Matchmaking[state.dailyTrophyType].Difficulty;

            // Show waiting for opponent screen
            UIOverlay_FindOpponents.SetupParams findOpponentsParams = new UIOverlay_FindOpponents.SetupParams (new LocalMatchmaker(diff));
            findOpponentsParams.CloseCallback = matchmaker =>
            {
                // show pre match flow
                ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, preMatchflowScreen =>
                {
                    UIScreen_PreMatchFlow.SetupParams preMatchSetup = new UIScreen_PreMatchFlow.SetupParams();
                    // Only the first match is used as the opponent.
                    preMatchSetup.OpponentData = matchmaker.GetMatches()[0];
                    preMatchSetup.GameType = GameType.DAILY_TROPHY;
                    preMatchSetup.OpponentDifficulty = diff;

                    preMatchflowScreen.Setup(preMatchSetup);
                });
            };

            findOpponentsScreen.Setup (findOpponentsParams);
        });
    }
    
    /// <summary>
    /// Cup matches skip matchmaking; the opponent and difficulty come from the cup view model's
    /// init params for the current cup.
    /// </summary>
    private IEnumerator StartCupModeMatch()
    {
        yield return new WaitForSeconds(0.6f);

        var cupVM = CupViewModel.Instance();
        var cupKey = cupVM.GetCurrentCupKey();
        var initParams = cupVM.GetCurrentCupMatchInitParams(cupKey);

        // With invalid init params no screen is shown, so global input is turned back on instead.
        if (initParams.GetIsValid())
        {
            // show pre match flow
            ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, preMatchflowScreen =>
            {
                UIScreen_PreMatchFlow.SetupParams preMatchSetup = new UIScreen_PreMatchFlow.SetupParams();
                preMatchSetup.OpponentData = initParams.OpponentData;
                preMatchSetup.GameType = GameType.CUP_MODE;
                preMatchSetup.OpponentDifficulty = initParams.OpponentDifficulty;

                preMatchSetup.CupData = new UIScreen_PreMatchFlow.SetupParams.CupModeData();
                preMatchSetup.CupData.Set(initParams);

                preMatchflowScreen.Setup(preMatchSetup);
            });
        }
        else
        {
            ScreenManager.Instance.ToggleGlobalInput(true);
        }
    }

    /// <summary>
    /// Tournament polling is stopped first, so the "cannot play" dialog from OnTournamentRepeat
    /// cannot pop up during matchmaking.
    /// </summary>
    private IEnumerator StartTournamentMatch()
    {
        StopTournamentInvoke();

        yield return new WaitForSeconds(0.6f);

        ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, findOpponentsScreen =>
        {
            string tournamentId = TournamentManager.Instance().SelectedTournament.Id;
            GameStateProxy proxy = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User);

            // Show waiting for opponent screen
            UIOverlay_FindOpponents.SetupParams findOpponentsParams = new UIOverlay_FindOpponents.SetupParams(ServerMatchmaker.Start(proxy.id, 1, GameType.TOURNAMENT, tournamentId));
            findOpponentsParams.CloseCallback = matchmaker =>
            {
                IList<GameStateData> opponents = matchmaker.GetMatches();

                // show pre match flow
                ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, preMatchflowScreen =>
                {
                    UIScreen_PreMatchFlow.SetupParams preMatchSetup = new UIScreen_PreMatchFlow.SetupParams();
                    preMatchSetup.OpponentData = opponents[0];
                    preMatchSetup.GameType = GameType.TOURNAMENT;
                    // Tournament matches use the fixed difficulty label "Random" rather than a
                    // tuning value.
                    preMatchSetup.OpponentDifficulty = "Random";
                    preMatchSetup.TournData = new UIScreen_PreMatchFlow.SetupParams.TournamentData();
                    preMatchSetup.TournData.id = tournamentId;

                    preMatchflowScreen.Setup(preMatchSetup);
                });
            };

            findOpponentsScreen.Setup(findOpponentsParams);
        });
    }

    /// <summary>
    /// Card taps are ignored while a tutorial sequence is driving the flow.
    /// </summary>
    void OnCardSelected(PlayerCardView card)
	{
        if (TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
        {
            return;
        }

		// Play playercard out animation && Go to player roster screen
        AudioController.Play("GenSelectPlayer");
        StartCoroutine(_OnCardSelected(card));
	}

    /// <summary>
    /// Selected card animates out through AnimationProxy, others tween off; after 0.3 seconds the
    /// player info screen opens with the selected card, which may be null.
    /// </summary>
    private IEnumerator _OnCardSelected(PlayerCardView selectedCard)
    {
        foreach(CardSlotView sim in CardProxyList)
        {
            PlayerCardView apc = sim.Card.GetDockedPlayerCardView();

            // With a null selectedCard this test always fails, so every card takes the tween
            // branch.
            if (selectedCard != null && apc.GetId() == selectedCard.GetId())
            {
                _selectedProxyCard = sim.Card;

                // AnimationProxy moves to the transition helper canvas so the selected card stays
                // visible while this screen transitions out.
                ScreenManager.Instance.ReparentGameObjectToTransitionHelperCanvas(AnimationProxy.gameObject, true);
                AnimationProxy.Setup(apc, "Main_SelectedCard_Out");
            }
            else
            {
                // Each card not selected moves to position (1000, 0) over 0.3 seconds, which
                // matches the wait below.
                Tweens.TweenPosition(this, apc.RectTransform(), .3f, new Vector2(1000, 0));
            }
        }

        yield return new WaitForSeconds(.3f);
        ScreenManager.Instance.ShowScreen<UIScreen_PlayerInfo>(DEFAULT_TRANSITION_IN, "UI_Main_CardSelectOut", playerinfoScreen =>
        {
            // init player_info screen
            UIScreen_PlayerInfo.SetupParams skillchainScreenParams = new UIScreen_PlayerInfo.SetupParams(selectedCard);

            playerinfoScreen.Setup(skillchainScreenParams);
        });
    }

    /// <summary>
    /// Runs every second through InvokeRepeating by name, so renaming it requires changing the
    /// invoke strings too.
    /// </summary>
    void UpdateTrophyTimeTicker_Helper()
    {
        DailyTrophy.UpdateTrophyTimeTicker();
    }

    /// <summary>
    /// Runs every five seconds; while the trophy is still running it flips between time and games
    /// left, otherwise it cancels both trophy timers.
    /// </summary>
    void FlipTrophyTimeGames_Helper()
    {
        bool shouldStillRun = DailyTrophy.FlipTrophyTimeGames ();

        if (shouldStillRun)
        {
            StartCoroutine(DailyTrophy.DoFlipAnim());
        }
        else
        {
            CancelInvoke ("UpdateTrophyTimeTicker_Helper");
            CancelInvoke ("FlipTrophyTimeGames_Helper");
        }
    }

    /// <summary>
    /// Cleanup when the screen leaves: return docked cards, stop all repeating timers, reset mode
    /// widgets and release the input lock taken by the Next button.
    /// </summary>
    public override void OnTransitionOutComplete()
    {
        // Return all Cards back to card manager, except the selected one
        // Selected one will return itself.
        List<CardSlotView> cardsToBeReturned = CardProxyList.FindAll(cardProxy => cardProxy.Card != _selectedProxyCard);
        cardsToBeReturned.ForEach(cardProxy => cardProxy.Card.ReturnDockedCardToManager());

        // Timers are cancelled here because InvokeRepeating keeps firing on this component even
        // after the screen is gone.
        CancelInvoke("UpdateTrophyTimeTicker_Helper");
        CancelInvoke("FlipTrophyTimeGames_Helper");

        _selectedProxyCard = null;
        DailyTrophy.Reset();
        CupMode.Reset();
        // Cancels tournament polling only when the screen is in Tournament mode.
        StopTournamentInvoke();

        ScreenManager.Instance.ToggleGlobalInput(true);
    }

	public override void OnTransitionInComplete()
	{
        // Logo colors and team name are refreshed each time the screen finishes appearing.
        logo.AssignLocalPlayerColorSet();
        GameStateProxy proxy = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
        if(proxy != null)
            TeamName.text = proxy.userTeam.name;
     

        DailyTrophyState state = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User).GetDocument<DailyTrophyState>();
        // The trophy timers start only in daily trophy mode with a trophy state present; both fire
        // at once and then every 1 and 5 seconds.
        if (ScreenState == MainScreenState.DailyTrophy && state != null)
        {
            InvokeRepeating ("UpdateTrophyTimeTicker_Helper", 0.0f, 1.0f);
            InvokeRepeating ("FlipTrophyTimeGames_Helper", 0.0f, 5.0f);

            switch (state.dailyTrophyType)
            {
                // Intro trophies show the bronze element and Pro trophies the golden one.
                case DailyTrophyType.Intro:
                    GoldenTrophyElement.SetActive(false);
                    BronzeTrophyElement.SetActive(true);
                    break;
                case DailyTrophyType.Pro:
                    GoldenTrophyElement.SetActive(true);
                    BronzeTrophyElement.SetActive(false);
                    break;
                default:
                    GoldenTrophyElement.SetActive(false);
                    BronzeTrophyElement.SetActive(false);
                    Debug.Assert(false, "Unsupported Daily Trophy type: " + state.dailyTrophyType);
                    break;
            }
        }
        else
        {
            GoldenTrophyElement.SetActive(false);
            BronzeTrophyElement.SetActive(false);

            if (ScreenState == MainScreenState.Tournament)
            {
                // In Tournament mode, the selected tournament is polled every second so the screen
                // reacts once it ends.
                InvokeRepeating("OnTournamentRepeat", 0.0f, 1.0f);
            }
        }
        ScreenManager.Instance.ToggleGlobalInput(true);

        base.OnTransitionInComplete();
	}

    /// <summary>
    /// Refreshes the selected tournament; once it is finished or finalizing, it queues a dialog
    /// whose button goes back, then stops polling so the dialog is queued only once.
    /// </summary>
    void OnTournamentRepeat()
    {
        Debug.Assert(ScreenState == MainScreenState.Tournament, "Should not be running in: " + ScreenState);

        ITournament selectedTournament = TournamentManager.Instance().SelectedTournament;
        Debug.Assert(selectedTournament != null, "No active tournament!");

        selectedTournament.Refresh();
        switch (selectedTournament.State)
        {
            case TournamentCompletionState.InProgress:
                break;
            case TournamentCompletionState.Finished:
            case TournamentCompletionState.Finalizing:
                ModalDialogManager.Instance.QueueDialog(
                    messageOverlay =>
                    {
                        string title = LocalizationManager.GetTermTranslation("Message Boxes/FE_EVENTS_POPUP_CANNOT_PLAY_TITLE");
                        string message = LocalizationManager.GetTermTranslation("Message Boxes/FE_EVENTS_POPUP_CANNOT_PLAY_MESSAGE");

                        messageOverlay.Setup(title, message, selectionIdx => { BackButtonSelected(); });
                        messageOverlay.RegisterButton(LocalizationManager.GetTermTranslation("Message Boxes/ACCEPT_BUTTON_TEXT"), UI_Modal_Dialog.ButtonAlign.AlignVertical);
                    },
                    "DialogEventsCannotPlay");

                StopTournamentInvoke();
                break;
            default:
                Debug.Assert(false, "Unsupported Tournament State: " + selectedTournament.State);
                break;
        }
    }

    /// <summary>
    /// Cancelling is limited to Tournament mode, the only mode where OnTournamentRepeat is
    /// scheduled.
    /// </summary>
    void StopTournamentInvoke()
    {
        if (ScreenState == MainScreenState.Tournament)
        {
            CancelInvoke("OnTournamentRepeat");
        }
    }

    /// <summary>
    /// Tutorial shortcut that opens player info for the card docked in slot index 1, bypassing the
    /// tutorial check in OnCardSelected.
    /// </summary>
    public void TutorialPlayerInfo()
    {
        AudioController.Play("GenSelectPlayer");
        StartCoroutine(_OnCardSelected(CardProxyList[1].Card.GetDockedPlayerCardView()));
    }

    /// <summary>
    /// Pairs a card slot with the role label shown under it; Awake fills the label from the slot's
    /// index.
    /// </summary>
    [Serializable]
    class CardSlotView
    {
        [SerializeField] public CardProxy Card;
        [SerializeField] public TextMeshProUGUI PlayerRole;
    }

    /// <summary>
    /// Daily trophy panel: shows games left and a countdown that alternate every flip, a completed
    /// state, and the all-time win count for the current trophy type.
    /// </summary>
    [Serializable]
    class DailyTrophyView
    {
        [SerializeField] GameObject WinsGO;
        [SerializeField] GameObject ElementsGO;
        [SerializeField] GameObject ElementsBGGO;
        [SerializeField] GameObject CompleteGO;
        [SerializeField] TextMeshProUGUI GamesLeftText;
        [SerializeField] TextMeshProUGUI TimeLeftText;

        /// <summary>
        /// Set by Activate only while the trophy is incomplete; UpdateTrophyTimeTicker counts down
        /// to it.
        /// </summary>
        DateTime EndDate;

        public void Reset()
        {
            ElementsGO.SetActive(false);
            CompleteGO.SetActive(false);

            WinsGO.SetActive(false);
        }

        /// <summary>
        /// Returns whether trophy state exists. If it does, this shows either the in-progress
        /// elements or the completed element and writes the win count to recordText.
        /// </summary>
        public bool Activate( TeamData team, ref TextMeshProUGUI recordText)
        {
            DailyTrophyState state = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User).GetDocument<DailyTrophyState>();

            bool shouldStillRun = state != null;
            if(shouldStillRun)
            {
                 ElementsBGGO.SetActive(!state.IsComplete());
                 CompleteGO.SetActive(state.IsComplete());

                if (!state.IsComplete())
                {
                    // The end time is the UTC start time plus the duration; for example, a start
                    // at midnight UTC with a 24-hour duration ends at the next midnight UTC.
                    EndDate = new DateTime((long)state.StartTimeTicks, DateTimeKind.Utc).Add(state.Duration);

                    // For example, with 5 games in the table and 2 played, the label shows 3.
                    int gamesLeft = state.tuningSnapshot.Table.NumGames - state.userRecord.GamesPlayed;
                    GamesLeftText.text = gamesLeft.ToString();
                    // Cleared here; the ticker fills it within the first second after the screen's
                    // transition in.
                    TimeLeftText.text = string.Empty;
                }
            }

            WinsGO.SetActive(true);
            if(shouldStillRun)
            {
                int wins = 0;
                switch (state.dailyTrophyType)
                {
                    case DailyTrophyType.Intro:
                        wins = team.dailyTrophyAlltime[DailyTrophyType.Intro].Wins;
                        break;
                    case DailyTrophyType.Pro:
                        wins = team.dailyTrophyAlltime[DailyTrophyType.Pro].Wins;
                        break;
                    default:
                        Debug.Assert(false, "Unsupported Daily Trophy type:" + state.dailyTrophyType);
                        break;
                }

                // For example, 3 wins shows "x 3"; zero wins leaves the label empty.
                recordText.text = wins > 0 ? "x " + wins : string.Empty;
            }

            return shouldStillRun;
        }

        /// <summary>
        /// Called on each five-second flip; when no trophy state exists or the trophy is complete,
        /// it shows the completed element and returns false so the caller stops the timers.
        /// </summary>
        public bool FlipTrophyTimeGames()
        {
            DailyTrophyState state = GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User).GetDocument<DailyTrophyState>();

            bool shouldStillRun = state != null && !state.IsComplete();

            if(shouldStillRun == false)
            {
                 ElementsBGGO.SetActive( false );
                CompleteGO.SetActive(true);
            }

            return shouldStillRun;
        }

        /// <summary>
        /// Restarts the flip animation, then after 0.15 seconds, part way through it, swaps which
        /// of the two labels is visible, so time and games left alternate on each flip.
        /// </summary>
        public IEnumerator DoFlipAnim()
        {
            ElementsBGGO.SetActive (true);
            ElementsBGGO.animation.Stop ();
            ElementsBGGO.animation.Rewind ();
            ElementsBGGO.animation.Play ();

            yield return new WaitForSeconds (0.15f);

            TimeLeftText.gameObject.SetActive( !TimeLeftText.gameObject.activeSelf);
            GamesLeftText.gameObject.SetActive( !GamesLeftText.gameObject.activeSelf);

            if ( TimeLeftText.gameObject != null && TimeLeftText.gameObject.activeInHierarchy )
            {
                TimeLeftText.enableCulling = true;
            }

            if ( GamesLeftText.gameObject != null && GamesLeftText.gameObject.activeInHierarchy )
            {
                GamesLeftText.enableCulling = true;
            }
        }

        /// <summary>
        /// Counts down to EndDate against server time, clamping at zero so an expired trophy shows
        /// 00:00:00.
        /// </summary>
        public void UpdateTrophyTimeTicker()
        {
            TimeSpan timeLeft = EndDate.Subtract(ServerTime.UtcNow);
            if (timeLeft.Ticks <= 0)
            {
                timeLeft = new TimeSpan(0);
            }
            // Uses the hour, minute and second parts, so 3 hours 5 minutes 9 seconds displays as
            // 03:05:09.
            string timeLeftStr = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            TimeLeftText.text = timeLeftStr;
        }
    }


    [Serializable]
    class CupModeView
    {
        [SerializeField] GameObject ElementsGO;

        [SerializeField] GameObject MyCupGO;

        /// <summary>
        /// Hidden during Initialize and on transition out; shown again only in cup mode.
        /// </summary>
        public void Reset()
        {
            ElementsGO.SetActive(false);
        }

        public void Activate()
        {
            ElementsGO.SetActive(true);
        }
    }
}
