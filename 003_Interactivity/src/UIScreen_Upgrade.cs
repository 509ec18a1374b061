/*
 * A Unity UI screen that acts on one target player card in one of three modes, Swap, Combine or
 * Train, using cards the user picks from a scrollable list. OnSetup stores the mode and target
 * from SetupParams, OnTransitionInComplete docks the target into CardProxyComp, and
 * OnPreviousScreenTransitionedOut sorts the scroller and fills it with players filtered by mode.
 * Selections pass through OnCardSelected, which enforces the per-mode limit and updates the cost
 * label. The confirm button runs a game-state transform (Fuse, Evolve or SwapPlayers) and opens a
 * results or main screen. _screenType and _targetCard are read by nearly every method, so Setup
 * must run before anything else.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;
using dalnevex.soccer;
using static ZendaTro.TeamInfo;

public class UIScreen_Upgrade : UIScreen
{
	/// <summary>
	/// Model handed to OnSetup, which casts to this type directly, so passing any other IModel
	/// throws. Card is dereferenced without null checks throughout the screen, so callers must set
	/// it.
	/// </summary>
	public class SetupParams : IModel
	{
		public string Id { get; set; }
		public UpgradeScreenType ScreenType;
		public PlayerCardView Card;
		
		/// <summary>
		/// With ScreenType left at None, the confirm button only logs an error and the selection
		/// limit asserts and returns 0.
		/// </summary>
		public SetupParams()
		{
			Id = "UpgradeSetupParams";
			ScreenType = UpgradeScreenType.None;			
			Card = null;
		}
	}
	
	/// <summary>
	/// Holds the target card while the screen is shown; Train and Combine read the base player id
	/// from this proxy's docked view rather than from _targetCard.
	/// </summary>
	[SerializeField] private CardProxy CardProxyComp;
	/// <summary>
	/// Second proxy used to animate a scroller card out of the list; SetDefaults and
	/// OnTransitionOutComplete hide it.
	/// </summary>
	[SerializeField] private CardProxy proxyCardOut;
	[SerializeField] private CardScroller cardScroller;
	[SerializeField] private Button confirmButton;
	[SerializeField] private TMPro.TextMeshProUGUI buttonLabel;
	[SerializeField] private GameObject cardsSelectedPanel;
	[SerializeField] private TMPro.TextMeshProUGUI cardsSelectedLabel;
	[SerializeField] private TMPro.TextMeshProUGUI costLabel;
	[SerializeField] private GameObject costParent;
	UpgradeScreenType _screenType;
	PlayerCardView _targetCard;

	protected override void Awake()
	{
		base.Awake();
		// Each highlight change refreshes the Swap stat deltas shown on the displayed cards.
		cardScroller.OnHighlightItem.AddListener(OnCardHighlighted);
	}
	
	/// <summary>
	/// After the base back handling, the target card animates out and is handed back to the card
	/// manager.
	/// </summary>
	public override void BackButtonSelected()
	{
        AudioController.Play("GenCardToMG");
        base.BackButtonSelected();

        // anim card out panel
        CardProxyComp.animation.Play("UI_Upgrade_ProxyCardOut");
        CardProxyComp.ReturnDockedCardToManager();
    }

    /// <summary>
    /// Called from OnTransitionOutComplete; Train and None raise no exit event.
    /// </summary>
    void ProcessExitEvent()
    {
        switch (_screenType)
        {
            case UpgradeScreenType.Swap: EventManager.Raise(new ExitSwapScreenEvent() { PlayerId = _targetCard.GetId(), Viewed = true }, null);
                break;
            case UpgradeScreenType.Combine: EventManager.Raise(new ExitCombineScreenEvent() { PlayerId = _targetCard.GetId(), Viewed = true }, null);
                break;
            default: 
                break;
        }
    }

    protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = (SetupParams)model;
		_screenType = setupParams.ScreenType;
		_targetCard = setupParams.Card;

		// Controls are reset on every setup and again when the screen becomes invisible, so a
		// reused screen starts with no selection state showing.
		SetDefaults();
	}

	void SetDefaults()
	{
		confirmButton.interactable = false;
		buttonLabel.text = GetButtonLabelText();
		proxyCardOut.gameObject.SetActive(false);
		cardsSelectedPanel.SetActive(false);
		costLabel.text = "0";
		// Only Train and Combine cost currency, so the cost display is hidden for Swap.
		costParent.SetActive(_screenType == UpgradeScreenType.Train || _screenType == UpgradeScreenType.Combine);
		buttonLabel.faceColor = Color.grey;
        // With no cost shown, Swap centres the label; every other mode shifts it 63 units left to
        // make room for the cost.
        buttonLabel.transform.localPosition = _screenType == UpgradeScreenType.Swap ? new Vector3(0, 0, 0) : new Vector3(-63, 0, 0);
    }

	public override void OnSceneBecameInvisible()
	{
		SetDefaults();
	}

	/// <summary>
	/// Both the display name and the scene id are the mode name, for example "Train".
	/// </summary>
	public override string GetDisplayName()
	{
		return _screenType.ToString();
	}

	public override string GetSceneId()
	{
		return _screenType.ToString();
	}

	public void BTN_PerformAction_OnClick()
	{
        // Built before any transform runs, so it holds the target's stats from before the change;
        // Combine may overwrite it through its out parameter.
        PlayerCardStatComparer targetCardStatComparer = new PlayerCardStatComparer(_targetCard.GetPlayerData());

        switch (_screenType)
		{
			case UpgradeScreenType.Swap:
				SetupCardTransition();
				break;

			case UpgradeScreenType.Combine:
                PlayerCardView targetCard;
                PlayerCardStatComparer fodderCardStatComparer;
				// Combine can swap base and fodder roles, so the card and comparers for the
				// results screen come from its out values rather than from the fields. Any false
				// result shows the bucks dialog.
				if (Combine(out targetCard, out targetCardStatComparer, out fodderCardStatComparer))
				{
					// Raised only after a successful transform, as also done when the screen
					// transitions in.
					EventManager.Raise(new SyncCurrencyEvent(), null);

					// Combine opens the results screen with the named presentation transition;
					// Train below uses the default one.
					ScreenManager
						.Instance
						.ShowScreen<UIScreen_PlayerResults>(
							"UI_PlayerCombine_Presentation",
							DEFAULT_TRANSITION_OUT,
							(screenPlayerResults) =>
							{
								// since we go forward multiple screens, and the previous screen is destroyed, we need to pass forward...
								// everything we need to spawn those subsequent screens.
								var p = new UIScreen_PlayerResults.SetupParams();
								p.Type = UIScreen_PlayerResults.UpgradeType.Combine;
                                p.Card = targetCard; // the target card shouldn't have moved!
								p.SelectedPlayerStatComparer = targetCardStatComparer;
								p.CombinedPlayer = fodderCardStatComparer; // set the presentation card to the comparison card
								screenPlayerResults.Setup(p);
							},
							blockInput: true,
							overlay: false,
							previousScreenBehaviour: PreviousScreenBehaviour.Add);
				}
				else
				{
					ModalDialogManager.Instance.ShowBucksDialog();
				}
				break;

			case UpgradeScreenType.Train:
				if (Train())
				{
					EventManager.Raise(new SyncCurrencyEvent(), null);

					ScreenManager
						.Instance
						.ShowScreen<UIScreen_PlayerResults>(
							DEFAULT_TRANSITION_IN,
							DEFAULT_TRANSITION_OUT,
							(screenPlayerResults) =>
							{
								// since we go forward multiple screens, and the previous screen is destroyed, we need to pass forward...
								// everything we need to spawn those subsequent screens.
								var p = new UIScreen_PlayerResults.SetupParams();
								p.Type = UIScreen_PlayerResults.UpgradeType.Train;
                                p.Card = _targetCard; // the target card shouldn't have moved!
								p.SelectedPlayerStatComparer = targetCardStatComparer;
								// The scroller's selection list itself is passed on as the
								// consumed players.
								p.FodderPlayers = cardScroller.SelectedPlayers;
                                screenPlayerResults.Setup(p);
							},
							blockInput: true,
							overlay: false,
							previousScreenBehaviour: PreviousScreenBehaviour.Add);
				}
				else
				{
					ModalDialogManager.Instance.ShowBucksDialog();
				}
				break;

			default:
				Debug.LogError("unhandled case!");
				break;
		}
	}

	/// <summary>
	/// Scroller, confirm button and every top-menu button are switched together;
	/// SetupCardTransition disables them during a scroll and OnScrollComplete turns them back on.
	/// </summary>
	protected void EnableInput(bool val)
	{
		cardScroller.Interactable = val;
		confirmButton.interactable = val;

		ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType.All, val ? UIOverlay_TopMenu.ButtonState.Interactive : UIOverlay_TopMenu.ButtonState.NonInteractive);
	}

	/// <summary>
	/// The selected card has to be the highlighted one before the out animation can take it, so
	/// when it isn't, the scroller moves there first and the swap continues once the scroll
	/// completes.
	/// </summary>
	protected void SetupCardTransition()
	{
		PlayerData firstSelectedPlayer = cardScroller.SelectedPlayers.FirstOrDefault();
		int index = cardScroller.GetCardIndex(firstSelectedPlayer);
		if (cardScroller.HighlightedIndex != index)
		{
			EnableInput(false);
			StartCoroutine(WaitForScroll(index));
		}
		else
		{
			OnScrollComplete();
		}
	}

	/// <summary>
	/// Waits frame by frame until the scroller reports a highlighted item, then a further 0.5
	/// seconds before continuing the swap.
	/// </summary>
	protected IEnumerator WaitForScroll(int targetIndex)
	{
		cardScroller.ScrollToIndex(targetIndex);
		while (cardScroller.HighlightedItem == null)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		OnScrollComplete();
	}

	protected void OnScrollComplete()
	{
		EnableInput(true);
		switch (_screenType)
		{
			case UpgradeScreenType.Swap:

				GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
                TeamData team = gameStateManager.GetGameStateProxy(TeamType.User).userTeam;

                PlayerCardView swapCardView = null;
                string outId = _targetCard.GetId();
				
                // if the target card is in the users lineup, set the showcase as proxy card out, else the target card will be...
                // within the cards scrollers highlighted card.
				if (team.IsPlayerInLineup(outId))
				{
					// Either way, the view handed to the main screen stays docked: the scroller
					// card in proxyCardOut, or the target in CardProxyComp.
					PlayHighlightedCardOutAnimation();
					swapCardView = proxyCardOut.GetDockedPlayerCardView();
					CardProxyComp.ReturnDockedCardToManager();
				}
				else
				{
					swapCardView = CardProxyComp.GetDockedPlayerCardView();
					CardProxyComp.animation.Play("UI_Upgrade_ProxyCardOut");
				}

				// SwapPlayers skips the transform if this id is null or empty.
				string inId = cardScroller.SelectedPlayers.FirstOrDefault()._id;
				
                SwapPlayers(outId, inId);

                ScreenManager
					.Instance
					.ShowScreen<UIScreen_Main>(
						DEFAULT_TRANSITION_IN,
						DEFAULT_TRANSITION_OUT,
						(screenMain) => 
						{
							var p = new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Count);
							p.SwapCardView = swapCardView;
							// proxyCardOut releases its card only once the main screen has set up
							// with that view, so the card is not freed before the handoff.
							p.OnSetupCB = () =>
							{
								proxyCardOut.ReleaseDockedCard();
							};
							screenMain.Setup(p);
						},
						blockInput: true,
						overlay: false,
						previousScreenBehaviour: PreviousScreenBehaviour.Add);

				break;
			case UpgradeScreenType.Combine:
				PlayHighlightedCardOutAnimation();
				// In this branch the target card goes straight back to the card manager and the
				// main screen opens without parameters.
				CardManager.Instance.ReturnCard(_targetCard);

                ScreenManager
					.Instance
					.ShowScreen<UIScreen_Main>(
						DEFAULT_TRANSITION_IN,
						DEFAULT_TRANSITION_OUT,
						blockInput: true,
						overlay: false,
						previousScreenBehaviour: PreviousScreenBehaviour.Add);
				break;
		}
	}

	/// <summary>
	/// Moves the highlighted card from its scroller slot into proxyCardOut and plays the out
	/// animation there.
	/// </summary>
	void PlayHighlightedCardOutAnimation()
	{
		PlayerCardView playerCardView = cardScroller.HighlightedCard;
		// The original holder has to be looked up before DockCard moves the view, otherwise the
		// parent lookup would return proxyCardOut.
		CardProxy cardProxy = playerCardView.GetComponentInParent<CardProxy>();

		cardScroller.HighlightedCard.BlockEvents(false);
		proxyCardOut.gameObject.SetActive(true);
		proxyCardOut.DockCard(cardScroller.HighlightedCard);
		proxyCardOut.animation.Play("UI_Upgrade_ProxyCardOut");
		cardProxy.ReleaseDockedCard();
	}

	/// <summary>
	/// The target may still be docked in another screen's proxy; it is released there first so it
	/// can be docked here at medium size and reset to the proxy's origin.
	/// </summary>
	public override void OnTransitionInComplete()
	{
		EventManager.Raise(new SyncCurrencyEvent(), null);
		CardProxy cardProxy = _targetCard.GetComponentInParent<CardProxy>();
		if (cardProxy != null)
		{
			cardProxy.ReleaseDockedCard();		// release card so we can return it to the proxy
		}
        CardProxyComp.DockCard(_targetCard, CardTypes.CardSize.Medium);
        _targetCard.RectTransform().anchoredPosition3D = Vector3.zero;

        base.OnTransitionInComplete();
	}

    /// <summary>
    /// In Swap the card in proxyCardOut belongs to the main screen, whose setup callback releases
    /// it, so it is returned to the manager only in the other modes.
    /// </summary>
    public override void OnTransitionOutComplete()
    {
        ProcessExitEvent();
        cardScroller.Terminate();
        if(_screenType != UpgradeScreenType.Swap)
        {
	        proxyCardOut.ReturnDockedCardToManager();
        }
        proxyCardOut.gameObject.SetActive(false);
    }

	public override IEnumerator Initialize()
	{
		// Registered before base initialization so that every selection goes through
		// OnCardSelected.
		cardScroller.SetSelectionCallback(OnCardSelected);
		yield return base.Initialize();
	}

	public override void OnPreviousScreenTransitionedOut()
	{
		// Combine and Swap list the strongest cards first; Train lists the weakest first.
		switch (_screenType)
		{
			case UpgradeScreenType.Combine:
			case UpgradeScreenType.Swap:
				cardScroller.SetSortType(CardScroller.SortType.Stats, CardScroller.SortOrder.Decending);
				break;

			case UpgradeScreenType.Train:
				cardScroller.SetSortType(CardScroller.SortType.Stats, CardScroller.SortOrder.Ascending);
				break;
		}
		cardScroller.Initialize(GetFilteredPlayers());
	}

	/// <summary>
	/// Lists the user's team players other than the target, narrowed by mode; Train offers only
	/// players outside the lineup. The LINQ query is deferred, so the filters run whenever the
	/// result is enumerated.
	/// </summary>
	IEnumerable<PlayerData> GetFilteredPlayers()
	{
		GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
		var team = gameStateManager.GetGameStateProxy(TeamType.User).userTeam;
		var selectedPlayerData = _targetCard.GetPlayerData();

		GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
		var q = gameStateProxy.players.All
			.Select(x => x)
			.Where
			(x =>
				x != selectedPlayerData &&
				team.IsPlayerOnTeam(x._id)
			);

		switch (_screenType)
		{
			case UpgradeScreenType.Combine:
				q = q.Where(x => Evolution.CanEvolePlayer(selectedPlayerData, x, team.lineup.players));
				break;

			case UpgradeScreenType.Swap:
				q = q.Where(x => CanSwapPlayers(team, x, selectedPlayerData));
				break;

			case UpgradeScreenType.Train:
				q = q.Where(x => !team.IsPlayerInLineup(x._id));
				break;
		}
		
		return q;
	}

	public bool Train()
	{
		// With nothing selected, no transform is attempted and false is returned.
		List<PlayerData> fodders = cardScroller.SelectedPlayers;
		if (fodders.Count <= 0)
		{
			return false;
		}
		List<string> fodderPlayerIDs = fodders.Select(x => x._id).ToList();

		GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
		// All selected players are consumed into the base player, the card currently docked in
		// CardProxyComp.
		var prms = new TransformApi.FuseParams()
		{
			basePlayerID = CardProxyComp.GetDockedPlayerCardView().GetId(),
			fodderPlayerIDs = fodderPlayerIDs
		};

		// Only the success flag of the transform result is returned.
		return gameStateManager.DoTransformWithResult(TransformApi.Fuse, prms).success;
	}
	
	/// <summary>
	/// The out values are assigned before any early return because C# requires every out parameter
	/// to be set on each path.
	/// </summary>
	public bool Combine(out PlayerCardView targetCard, out PlayerCardStatComparer targetPlayerStatComparer, out PlayerCardStatComparer fodderCardStatComparer)
    {
        // update from selected player to the other card
        fodderCardStatComparer = new PlayerCardStatComparer(cardScroller.SelectedPlayers[0]);
        targetPlayerStatComparer = new PlayerCardStatComparer(_targetCard.GetPlayerData());
        targetCard = _targetCard;   // target card is output for screen transition

        GameStateManager gameStateManager = Manager<GameStateManager>.Instance;

        var prms = new TransformApi.EvoParams();

		var fodderPlayerData = cardScroller.SelectedPlayers.FirstOrDefault();
		if (fodderPlayerData == null)
		{
			return false;
		}

		prms.basePlayerID = CardProxyComp.GetDockedPlayerCardView().GetId();
		prms.fodderPlayerID = fodderPlayerData._id;

		TeamData team = gameStateManager.GetGameStateProxy(TeamType.User).userTeam;
		// A combine between two lineup players is refused.
		if (team.IsPlayerInLineup(prms.basePlayerID) && team.IsPlayerInLineup(prms.fodderPlayerID))
		{
			return false;
		}
		else if (team.IsPlayerInLineup(prms.fodderPlayerID))
        {
            string swap = prms.fodderPlayerID;
			prms.fodderPlayerID = prms.basePlayerID;
			prms.basePlayerID = swap;

            fodderCardStatComparer = new PlayerCardStatComparer(_targetCard.GetPlayerData());
            targetPlayerStatComparer = new PlayerCardStatComparer(fodderPlayerData);
            targetCard = CardProxyComp.GetDockedPlayerCardView();

            CardProxyComp.GetDockedPlayerCardView().UpdateView(fodderPlayerData, null);
        }
        
		return gameStateManager.DoTransformWithResult(TransformApi.Evolve, prms);
	}

	/// <summary>
	/// Nothing happens when the incoming id is null or empty.
	/// </summary>
	public void SwapPlayers(string playerOutID, string playerInID)
	{
		if (!string.IsNullOrEmpty(playerInID))
		{
			var prms = new TransformApi.SwapRequest();
			prms.playerA_Id = playerOutID;
			prms.playerB_Id = playerInID;
			Manager<GameStateManager>.Instance.DoTransform(TransformApi.SwapPlayers, prms);
		}
	}

	/// <summary>
	/// Adds the first displayed card's player to the selection and writes it back; the loop exits
	/// after one card. The confirm button is enabled whether or not a card was added.
	/// </summary>
	public void TutorialCardSelect()
	{
		var selectedPlayers = cardScroller.SelectedPlayers;
		foreach (var card in cardScroller.DisplayedItems)
		{
			var cardProxy = card.GetComponent<CardProxy>();
			selectedPlayers.Add(cardProxy.GetDockedPlayerCardView().GetPlayerData());
			cardScroller.SetSelectedPlayers(selectedPlayers);
			// only want 1
			break;
		}
		confirmButton.interactable = true;
	}
	
	/// <summary>
	/// Runs before the scroller applies the change, so count is the old size and is adjusted here
	/// by hand; returning false rejects the selection. With a limit of 1 and one card already
	/// chosen, the old selection is cleared and the new card is accepted with count 1. In Train
	/// with 2 selected, choosing another gives count 3 and the label "3 cards selected".
	/// </summary>
	protected bool OnCardSelected(PlayerCardView cardView, bool selected)
	{
		int count = cardScroller.SelectedPlayers.Count;
		if (selected)
		{
			if (CanSelectMoreCards())
			{
				confirmButton.interactable = true;
				++count;
			}
			else if (count == 1)
			{
				cardScroller.ClearSelected();
			}
			else
			{
				ModalDialogManager.Instance.QueueDialog(
					(messageOverlay) =>
					{
						string msg = string.Format("Max Cards {0}", GetAllowedNumberOfSelectedCards());
						messageOverlay.Setup("Card Limit Reached", msg);
						messageOverlay.RegisterButton("Ok", UI_Modal_Dialog.ButtonAlign.AlignVertical);
					},
					"DialogCardLimitReached");
				return false;
			}
		}
		else
		{
			--count;
		}

		// The selected-cards panel appears only in Train.
		if (count > 0)
		{
			confirmButton.interactable = true;
			if(_screenType == UpgradeScreenType.Train)
			{
				cardsSelectedPanel.SetActive(true);
				cardsSelectedLabel.text = string.Format("{0} card{1} selected", count, count > 1 ? "s" : string.Empty);
			}
		}
		else
		{
			confirmButton.interactable = false;
			cardsSelectedPanel.SetActive(false);
		}

		if (_screenType == UpgradeScreenType.Train || _screenType == UpgradeScreenType.Combine)
		{
			int costData = 0;
			if (_screenType == UpgradeScreenType.Train)
			{ 
				var prms = new TransformApi.FuseParams()
                { 
					basePlayerID = _targetCard.GetId(), 
					fodderPlayerIDs = cardScroller.SelectedPlayers.Select(p => p._id).ToList() };

				if (selected)
				{
					// The fodder list is updated by hand because the scroller has not yet applied
					// this change; the assert checks that it agrees with count.
					prms.fodderPlayerIDs.Add(cardView.GetId());
				}
				else
				{
					prms.fodderPlayerIDs.Remove(cardView.GetId());
				}
                Debug.Assert(count == prms.fodderPlayerIDs.Count, "Selected card counts do not match");

                if (prms.fodderPlayerIDs.Count > 0)
				{ 
					var gameProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
					List<PlayerData> fodders = new List<PlayerData>();
					for (int t = 0; t < prms.fodderPlayerIDs.Count; ++t)
					{
						// Ids with no matching player are left out of the cost.
						var data = gameProxy.players[prms.fodderPlayerIDs[t]];
						if (data != null)
						{
							fodders.Add(data);
						}
					}

					// Only the Standard currency part of the fusion cost is shown.
					var foundationCost = Fusion.GetCostOfFusion(Manager<GameStateManager>.Instance.tuning, fodders);
					costData = foundationCost[CurrencyType.Standard];
				}
			}
			else if (_screenType == UpgradeScreenType.Combine)
			{
				var prms = new TransformApi.EvoParams();
				prms.basePlayerID = _targetCard.GetId();
				// The evolve cost depends only on the target player's data; deselecting the fodder
				// drops the cost to 0.
				prms.fodderPlayerID = selected ? cardView.GetId() : string.Empty;

				if (!string.IsNullOrEmpty(prms.fodderPlayerID))
				{ 
					var evoCost = Evolution.GetCostOfEvolution(Manager<GameStateManager>.Instance.tuning.prices, _targetCard.GetPlayerData());
					costData = evoCost[CurrencyType.Standard];
				}
			}

			costLabel.text = costData.ToString();
			// A zero cost greys out the label, matching the state with nothing selected.
			buttonLabel.faceColor = costData == 0 ? Color.grey : Color.white;
		}
		
		if (_screenType == UpgradeScreenType.Swap)
		{
			// In Swap there is no cost, so the label simply follows whether this call selected a
			// card.
			buttonLabel.faceColor = selected ? Color.white : Color.grey;
		}

		return true;
	}

	public void OnCardHighlighted()
	{
		// Only Swap shows stat comparisons, and every displayed card gets its own delta.
		if (_screenType == UpgradeScreenType.Swap)
		{
			foreach (var card in cardScroller.DisplayedItems)
			{
				var cardProxy = card.GetComponent<CardProxy>();
				var cardView = cardProxy.GetDockedPlayerCardView();
				cardView.ShowStatComparison(true);
				cardView.SetStatComparisonValue(GetStatDelta(cardView));
			}
		}
	}

	bool CanSelectMoreCards()
	{
		return cardScroller.SelectedPlayers.Count < GetAllowedNumberOfSelectedCards();
	}

	/// <summary>
	/// Train accepts up to 20 fodder cards; Combine and Swap accept exactly one.
	/// </summary>
	int GetAllowedNumberOfSelectedCards()
	{
		switch (_screenType)
		{
			case UpgradeScreenType.Train:
				return 20;
			case UpgradeScreenType.Combine:
			case UpgradeScreenType.Swap:
				return 1;
				
			default:
				Debug.Assert(false, "unhandled case GetMaxCardSelectCount()");
				return 0;
		}
	}

	/// <summary>
	/// Result is the other card's total skill points minus the target's, with the sign flipped when
	/// the target is not in the lineup. Example: target 300 in the lineup and other card 320 gives
	/// +20; with the target outside the lineup it gives -20.
	/// </summary>
	int GetStatDelta(PlayerCardView compareCard)
	{
		var playerData = _targetCard.GetPlayerData();
		var compareData = compareCard.GetPlayerData();

		var gameStateManager = Manager<GameStateManager>.Instance;
		var team = gameStateManager.GetGameStateProxy(TeamType.User).userTeam;

		float sign = team.IsPlayerInLineup(playerData._id) ? 1.0f : -1.0f;
		return Mathf.RoundToInt((float)(compareData.GetTotalSkillPoints() - playerData.GetTotalSkillPoints()) * sign);
	}

	/// <summary>
	/// Builds a localization key such as "Buttons/Upgrade_Evolve" for Combine; for None the key has
	/// no suffix.
	/// </summary>
	string GetButtonLabelText()
	{
		string label = "Buttons/Upgrade_";
		switch (_screenType)
		{
			case UpgradeScreenType.Train: label += "Train"; break;
			case UpgradeScreenType.Combine: label += "Evolve"; break;
			case UpgradeScreenType.Swap: label += "Swap"; break;
		}
		return I2.Loc.LocalizationManager.GetTermTranslation(label, false);
	}


}
