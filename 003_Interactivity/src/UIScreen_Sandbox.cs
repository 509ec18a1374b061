/*
 * Debug sandbox screen whose buttons open test screens, dialogs and scenes, or run debug
 * game-state transforms on the shared GameStateManager singleton. Awake packs the serialized
 * buttons into rows of three and hands them to the scroller view model. Most handlers either call
 * ScreenManager.ShowScreen with a delegate that builds the target screen's SetupParams, or call
 * GameStateManager.DoTransform with a TransformApi entry and its parameters. Opponent lists,
 * rewards and test view models are built before ShowScreen and captured by its delegate.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using dalnevex.soccer;
using ZendaTro;
using dortelor.tech;
using ClientInterfaces;

public class UIScreen_Sandbox : UIScreen
{
	public TextMeshProUGUI InstallId;

	[SerializeField]
	private Text _countryName;

	[SerializeField]
	private SandboxScrollerViewModel _SandboxScrollerVM;

	[SerializeField]
	private SandBox_Button_Item[] buttons;
	/// <summary>
	/// Groups the buttons into scroller rows of three: a new container starts at every index
	/// divisible by 3, and other indices join the last one. For example, 7 buttons start containers
	/// at 0, 3 and 6, giving rows of 3, 3 and 1. Every row uses prefab 0, and each container gets a
	/// reference back to this screen. With no buttons, Setup receives an empty list.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		List<ScrollerViewModelItem<SandBoxButtonsContainer>> items = new List<ScrollerViewModelItem<SandBoxButtonsContainer>>();
		for (int i = 0; i < buttons.Length; i++)
		{
			SandBoxButtonsContainer container;
			ScrollerViewModelItem<SandBoxButtonsContainer> item;
			if (i % 3 == 0)
			{
				container = new SandBoxButtonsContainer();
				container.screen = this;
				container.items = new List<SandBox_Button_Item>();
				item = new ScrollerViewModelItem<SandBoxButtonsContainer>();
				item.Item = container;
				item.PrefabIndex = 0;
				items.Add(item);
			}
			else
			{
				container = items[items.Count - 1].Item;
			}
			container.items.Add(buttons[i]);
		}
		_SandboxScrollerVM.Setup(items);
	}
	#region scene support

	public override void OnSceneBecameVisible()
	{
		// Refreshed on every show, so the label always shows the client's current installation ID.
		InstallId.text = Sky.SkyClient.installationID;

		base.OnSceneBecameVisible();
	}

	public void BTN_EmailInstallId_OnClick()
	{
		string receiverEmail = "qa@studio.example";

		// Opens the mail client with the installation ID as both subject and body. The ID is then
		// copied to the clipboard as well.
		Application.OpenURL("mailto:"+receiverEmail+"?subject="+Sky.SkyClient.installationID+"&body="+Sky.SkyClient.installationID);

		// This is needed to put the install ID onto the clipboard.
		TextEditor te = new TextEditor();
		te.content = new GUIContent(Sky.SkyClient.installationID);
		te.OnFocus();
		te.Copy();

	}

	#endregion

	public void BTN_TestAnalytics_OnClick()
	{
		StartCoroutine(TestZendaTro.Run());
	}

	public void BTN_MatchFlow_OnClick()
	{
		StartMatchFlow(MatchFlowUtil.Version.Regular);
	}

	/// <summary>
	/// The matchmaker runs with the fixed difficulty "Random". Matches are fetched before the
	/// screen is shown, and the delegate uses only the first one, so GetMatches must return at
	/// least one. The same difficulty string goes to the pre-match setup.
	/// </summary>
	private void StartMatchFlow(MatchFlowUtil.Version version)
	{
        string diff = "Random";

        var sm = new LocalMatchmaker(diff);
        IList<GameStateData> opponents = sm.GetMatches();

        ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_PreMatchFlow preMatchflowScreen)
        {
            UIScreen_PreMatchFlow.SetupParams param = new UIScreen_PreMatchFlow.SetupParams();
            param.OpponentData = opponents[0];
            param.GameType = GameType.QUICK_MATCH;
            param.Version = version;
            param.OpponentDifficulty = diff;

            preMatchflowScreen.Setup(param);
        });
	}

	public void BTN_CharacterEditor_OnClick()
	{
		Application.LoadLevel("character");
	}

	public void BTN_CharacterModelLoad_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_CharacterModelLoadTest>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
	}

	public void BTN_RenderTexture_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_RenderTextureTest>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
	}

	public void BTN_CharacterCard_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_CharacterCardTest>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
	}

	public void BTN_EnergyBuyDlg_OnClick()
	{
		ModalDialogManager.Instance.ShowDebugDialog();
	}

	public void BTN_GeneralRewards_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewardsSandbox>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT);
	}

	public void BTN_BigHeadMode_OnClick()
	{
		CharacterModelManagerBehaviour.Instance.BigHeadMode = true;
	}

	public void BTN_FindOpponents_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>(
            DEFAULT_TRANSITION_IN,
            DEFAULT_TRANSITION_OUT,
            delegate(UIOverlay_FindOpponents findOpponentsScreen)
            {
                var param = new UIOverlay_FindOpponents.SetupParams(new DummyMatchmaker(4));
                findOpponentsScreen.Setup(param);
            }
        );
	}

	public void BTN_InventoryPlayer_OnClick(string rankText)
	{
		GameStateManager gsm = GameStateManager.Instance;

		// A null rank creates a bronze player and pushes the transaction to the server. Any other
		// text is parsed as an ItemRank.
		if(rankText == null)
		{
			// give them a bronze player
			gsm.DoTransform(TransformApi.__DebugCreateBronzePlayer);

			gsm.SendCurrentTransactionToServer("BTN_InventoryPlayer_OnClick");
		}
		else
		{
			// create a player with selected rank
			hhRandom random = new hhRandom();
			// Parsing ignores case, so "gold" and "GOLD" both match a member named Gold. Text that
			// names no member makes Enum.Parse throw ArgumentException, which this method does not
			// catch.
			ItemRank rank = (ItemRank) System.Enum.Parse(typeof(ItemRank), rankText, true);
			// The role comes from casting the IRandom's Next(4) result to PlayerRole.
			gsm.DoTransform<TransformApi.CreatePlayerParams>(TransformApi.__DebugCreatePlayer, new TransformApi.CreatePlayerParams() { role = (PlayerRole) ((IRandom)random).Next(4), rank = rank});
			Debug.Log("Created player: " + rank.ToString());
		}

	}

	public void BTN_UnlockAllCards_OnClick()
	{
		// Runs UnlockCountryCards once for each value the Country enum declares.
		foreach(Country country in Enum.GetValues(typeof(Country)))
		{
			UnlockCountryCards(country);
		}
	}

	public void BTN_UnlockCountryCards_OnClick()
	{
		try
		{
			// This parse is case-sensitive. A number string such as "999" parses even when no
			// member has that value, so IsDefined is needed to reject it. A name that matches
			// nothing, or an empty field, throws ArgumentException instead, which the catch below
			// logs.
			object parsed = Enum.Parse(typeof(Country), _countryName.text); 

			if(Enum.IsDefined(typeof(Country), parsed))
			{
				UnlockCountryCards((Country)parsed);
			}
			else
			{
				Debug.LogError(_countryName.text + " is not an underlying value of the Country enumeration!");
			}
		}
		catch(System.ArgumentException)
		{
			Debug.LogError(_countryName.text + " is not a member of the Country enumeration!");
		}
	}

	/// <summary>
	/// Runs one __DebugCreatePlayers transform per card set of the country. Each transform receives
	/// the template IDs of every catalog player in that set. A country with no card sets runs no
	/// transform.
	/// </summary>
	void UnlockCountryCards(Country country)
	{
		GameStateManager gsm = GameStateManager.Instance;
		
		foreach(int cardSet in gsm.tuning.playerdb.GetCardSetsForCountry(country))
		{		
			List<CardCatalogPlayerData> cardList = gsm.tuning.playerdb.GetAllPlayersForCountry(country, cardSet);
			TransformApi.__DebugDebugCreatePlayersParams parms = new TransformApi.__DebugDebugCreatePlayersParams();
			parms._templateIDs = new List<string>();
			parms._templateIDs.AddRange(cardList.Select(x=>x.templateId));
			
			gsm.DoTransform(TransformApi.__DebugCreatePlayers, parms);
		}
	}

	public void BTN_GameServices_OnClick()
	{
		Application.LoadLevel("GameServiceSandbox");
	}

	public void BTN_RewardsList_OnClick()
	{
		GoToRewardsList();
	}

	public void BTN_CardFlip_OnClick()
	{
		// The reward shown is titled "Post Match Rewards" and holds 20 premium currency. The
		// card-flip screen is set up as though the match was won.
		GeneralReward reward = new GeneralReward();
		reward.Title = "Post Match Rewards";
		reward.Currency = new Dictionary<CurrencyType, int>();
		reward.Currency[CurrencyType.Premium] = 20;
		
		ScreenManager.Instance.ShowScreen<UIScreen_CardFlip>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_CardFlip screen)
	    {
			var param = new UIScreen_CardFlip.SetupParams();
			param.Result = MatchResult.Win;
			param.PostMatchRewards = reward;
			screen.Setup(param);
	    });
	}

	public void BTN_CupMode_OnClick()
	{
        ScreenManager.Instance.ShowScreen<UIScreen_CupMode>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_CupMode screen)
     	{
			var param = new UIScreen_CupMode.SetupParams(new TestCupViewModel());
			screen.Setup(param);
     	});
	}

    public void BTN_NewCup_Ladder_OnClick()
    {
        // These three ladder buttons differ only in the TestCupViewModelState they start from:
        // Start, Continue or End. Each one uses cup key "1".
        var testCupViewModel = new TestCupViewModel(TestCupViewModelState.Start);

        ScreenManager.Instance.ShowScreen<UIScreen_Ladder>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_Ladder screen)
        {
            var param = new UIScreen_Ladder.SetupParams(testCupViewModel);
            param.CupKey = "1";
            screen.Setup(param);
        });
    }

    public void BTN_ContinueCup_OnClick()
    {
        var testCupViewModel = new TestCupViewModel(TestCupViewModelState.Continue);

        ScreenManager.Instance.ShowScreen<UIScreen_Ladder>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_Ladder screen)
        {
            var param = new UIScreen_Ladder.SetupParams(testCupViewModel);
            param.CupKey = "1";
            screen.Setup(param);
        });
    }

    public void BTN_EndCup_OnClick()
    {
        var testCupViewModel = new TestCupViewModel(TestCupViewModelState.End);

        ScreenManager.Instance.ShowScreen<UIScreen_Ladder>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_Ladder screen)
        {
            var param = new UIScreen_Ladder.SetupParams(testCupViewModel);
            param.CupKey = "1";
            screen.Setup(param);
        });
    }

	public void BTN_TournamentMode_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_TournamentMode>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_TournamentMode screen)
		{
			screen.Setup(new TestTournamentManager());
		});
	}

	public void BTN_TournamentLeaderboard_OnClick()
	{
    }

	public void BTN_DailyRewardStep_OnClick()
	{
        var param = new TransformApi.StepForwardDailyRewardDayParams();
        // Uses the server clock rather than the device clock, converted to SportsTimeTicks, as the
        // time the daily reward steps forward from.
        param.UtcNowTicks = new SportsTimeTicks(ServerTime.UtcNowTicks);
        dalnevex.soccer.GameStateManager.Instance.DoTransform(TransformApi.StepForwardDailyRewardDay, param);
	}

	public void BTN_DailyRewardView_OnClick()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_DailyReward>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, delegate(UIScreen_DailyReward screen)
	   {
		   // Gets the daily reward source from InterfaceInjector instead of a test model, so the
		   // screen shows the live IDailyReward.
		   var param = new UIScreen_DailyReward.SetupParams(InterfaceInjector.GetInterface<IDailyReward>());
		   screen.Setup(param);
	   });
	}

	public void BTN_RemoveUnEquipedPlayers_OnClick()
	{
		GameStateManager.Instance.DoTransform(TransformApi.__DebugClearUnusedCards);
	}

	public void BTN_ClearEnergy_OnClick()
	{
        GameStateManager.Instance.DoTransform(TransformApi.__DebugClearEnergy);
	}
	
	public void BTN_Offer_1Item()
	{
		// The offer buttons differ only in the TestStoreOffer arguments: item count 1 to 5, and
		// from two items on, the extra flag and claim result.
		TestStoreOffer test = new TestStoreOffer(1);
		ModalDialogManager.Instance.ShowOfferPackDialog(test);
	}

	public void BTN_Offer_2Items()
	{
		TestStoreOffer test = new TestStoreOffer(2, true);
		ModalDialogManager.Instance.ShowOfferPackDialog(test);
	}

	public void BTN_Offer_3Items()
	{
		TestStoreOffer test = new TestStoreOffer(3, true, StoreOfferClaimResult.OK);
		ModalDialogManager.Instance.ShowOfferPackDialog(test);
	}

	public void BTN_Offer_4Items()
	{
		TestStoreOffer test = new TestStoreOffer(4, true, StoreOfferClaimResult.UnknownError);
		ModalDialogManager.Instance.ShowOfferPackDialog(test);
	}

	public void BTN_Offer_5Items()
	{
		TestStoreOffer test = new TestStoreOffer(5, true, StoreOfferClaimResult.OK);
		ModalDialogManager.Instance.ShowOfferPackDialog(test);
	}

	public void BTN_Offer_TopMenu()
	{
		TestStoreOffer test = new TestStoreOffer(3);
		// GetScreen returns the base UIScreen type, so it is cast to reach SetStoreOfferManager on
		// the top menu overlay.
		UIScreen screen = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();
		((UIOverlay_TopMenu)screen).SetStoreOfferManager(test);
	}

	public void BTN_UpdateCupModeWin_OnClick()
	{
		UpdateCupMode(MatchResult.Win);
	}

	public void BTN_UpdateCupModeLoss_OnClick()
	{
		UpdateCupMode(MatchResult.Loss);
	}

	public void BTN_UpdateCupModeDraw_OnClick()
	{
		UpdateCupMode(MatchResult.Draw);
	}

	/// <summary>
	/// Plays a quick cup match with the given result against the current cup, whose key comes from
	/// the injected ICupViewModel.
	/// </summary>
	public void UpdateCupMode(MatchResult result)
	{
        var param = new TransformApi.__DebugQuickPlayCupMatchParams();
        param.result = result;
        var cupViewModel = InterfaceInjector.GetInterface<ICupViewModel>();
        param.cupKey = cupViewModel.GetCurrentCupKey();
        GameStateManager.Instance.DoTransform(TransformApi.__DebugQuickPlayCupMatch, param);
	}

	public void BTN_UpdateDailyTrohpyWin_OnClick()
	{
		UpdateDailyTrohpy(MatchResult.Win);
	}

	public void BTN_UpdateDailyTrohpyLoss_OnClick()
	{
		UpdateDailyTrohpy(MatchResult.Loss);
	}

	public void BTN_UpdateDailyTrohpyDraw_OnClick()
	{
		UpdateDailyTrohpy(MatchResult.Draw);
	}

	/// <summary>
	/// Reuses the cup-match parameter type with only the result set and no cup key, but passes it
	/// to the daily trophy transform.
	/// </summary>
	public void UpdateDailyTrohpy(MatchResult result)
	{
		var param = new TransformApi.__DebugQuickPlayCupMatchParams();
		param.result = result;
		GameStateManager.Instance.DoTransform(TransformApi.__DebugQuickDailyTrophyMatch, param);
	}

	public void UnClaimOneTimeOffers()
	{
		GameStateManager.Instance.DoTransform(TransformApi.__DebugUnClaimOneTimeOffers);
	}

	public void ResetRepeatingOffers()
	{
		GameStateManager.Instance.DoTransform(TransformApi.__DebugResetRepeatingOffers);
	}
}
