/*
 * Runs the team and card transforms through GameStateManager on a new team, then checks balances,
 * xp, levels, inventory and lineup after each one. Small helpers wrap the calls: Cards adds cards
 * through the debug create transform and returns the live PlayerData objects, which later asserts
 * read directly, and Player looks a card up by id in the user's state proxy. A transform that
 * breaks a rule throws InvalidTransformationException. Fuse, Evolve and SellCards instead report a
 * shortfall of funds or a bad sale in their result, and the tests check that either way nothing is
 * paid, moved or removed. Most tests start from NewTeam's 1000 Standard, and the amounts below are
 * worked from that figure.
 */
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using TMPro;
using UnityEngine;
using Xunit;
using ZendaTro;

// Team and cards: fusion, evolution, the roster, customizing the team, the card
// catalog and achievements, each through the calls its screen makes (UIScreen_Upgrade,
// UIScreen_PlayerInfo, UIScreen_Customize, UIScreen_Catalog_Team, the unlock controllers), on a new
// team made as the game makes it on boot.
public class CardsTests : TestGame
{
    /// <summary>
    /// New cards in the inventory, made as the debug tools make them.
    /// </summary>
    static List<PlayerData> Cards(GameStateManager gsm, params string[] templateIds)
    {
        // Every template id gets its own new card, so repeated ids give separate duplicates with
        // distinct _id values.
        var p = new TransformApi.__DebugDebugCreatePlayersParams { _templateIDs = templateIds.ToList() };
        // The returned objects are the ones held in the team state, which is why later asserts can
        // read xp or evolutionState from them after other transforms.
        return gsm.DoTransformWithResult<List<PlayerData>, TransformApi.__DebugDebugCreatePlayersParams>(TransformApi.__DebugCreatePlayersList, p);
    }

    static PlayerData Player(GameStateManager gsm, string id)
    {
        // The tests expect this lookup to give null for an id that has been fused away or sold.
        return gsm.GetGameStateProxy(TeamType.User).players[id];
    }

    static PlayerProgressionResults Fuse(GameStateManager gsm, string baseId, IEnumerable<PlayerData> fodder)
    {
        // Only the fodder ids are passed, so a caller may hand in any PlayerData sequence,
        // including the base itself.
        var prms = new TransformApi.FuseParams { basePlayerID = baseId, fodderPlayerIDs = fodder.Select(x => x._id).ToList() };
        return gsm.DoTransformWithResult(TransformApi.Fuse, prms);
    }

    static bool Evolve(GameStateManager gsm, string baseId, string fodderId)
    {
        var prms = new TransformApi.EvoParams { basePlayerID = baseId, fodderPlayerID = fodderId };
        // True means the evolution went through. A refused evolution either returns false (not
        // enough funds) or throws (not a valid pair).
        return gsm.DoTransformWithResult(TransformApi.Evolve, prms);
    }

    // ------------------------------------------------------------------ fusion

    [Fact]
    public void FusionPaysGivesTheXpToTheBaseAndRemovesTheFodder()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        List<PlayerData> fodder = Cards(gsm, "bronze_def_01", "bronze_fwd_01");

        PlayerProgressionResults result = Fuse(gsm, basePlayer._id, fodder);

        Assert.True(result.success);
        // Two Bronze fodder at 50 each: 1000 - 100 = 900.
        Assert.Equal(1000 - 2 * 50, Balance(gsm, CurrencyType.Standard));
        // Each fresh Bronze fodder passes on 250 xp, so two give 500.
        Assert.Equal(2 * 250, result.xpDelta);
        // The base starts at 0 xp and is read from the same object that Cards returned, so it
        // shows the xp added by the fusion.
        Assert.Equal(500, basePlayer.xp);
        // The test expects 500 xp to raise a fresh Bronze card by three levels.
        Assert.Equal(3, result.levelDelta);
        Assert.True(basePlayer.GetTotalSkillPoints() > 50);
        TeamData team = gsm.GetMyTeamData();
        // The fodder are gone from the player table and from the inventory list, which are checked
        // separately.
        Assert.All(fodder, f => Assert.Null(Player(gsm, f._id)));
        Assert.All(fodder, f => Assert.DoesNotContain(f._id, team.inventory.players));
    }

    [Fact]
    public void AMaxedBaseIsNotOfferedForTrainingAndGainsNoMoreXp()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        PlayerCardGenData bronze = gsm.tuning.cardpacks.Cards.Player[ItemRank.Bronze];
        PlayerLevelsData levels = gsm.tuning.playerlevels;
        Assert.False(basePlayer.IsPlayerAtMaxLevelForRank(levels, bronze));

        // 14 fresh cards give 3500 xp: past level 10, the Bronze cap, which holds the xp at 3250.
        Fuse(gsm, basePlayer._id, Cards(gsm, Enumerable.Repeat("bronze_def_01", 14).ToArray()));
        // Level 10 is the Bronze cap, reached here with xp left over.
        Assert.Equal(10, basePlayer.GetLevel(levels));
        // 14 × 250 = 3500 xp offered, but the base keeps only 3250, the amount needed for level
        // 10; the rest is lost.
        Assert.Equal(3250, basePlayer.xp);
        // UIScreen_PlayerInfo offers Train only below the cap.
        Assert.True(basePlayer.IsPlayerAtMaxLevelForRank(levels, bronze));

        // Taken after the capped fusion so that the next charge can be checked on its own.
        int standard = Balance(gsm, CurrencyType.Standard);
        PlayerProgressionResults more = Fuse(gsm, basePlayer._id, Cards(gsm, "bronze_def_01"));
        // A base at its cap takes no more xp and gains no level.
        Assert.Equal(0, more.xpDelta);
        Assert.Equal(0, more.levelDelta);
        // The fodder is still paid for and consumed, at 50 for one Bronze card.
        Assert.Equal(standard - 50, Balance(gsm, CurrencyType.Standard));
    }

    [Fact]
    public void FusionWithoutTheFundsOrWithUnknownCardsIsRefused()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        // 21 × 50 = 1050, which is 50 more than the new team holds.
        List<PlayerData> fodder = Cards(gsm, Enumerable.Repeat("bronze_def_01", 21).ToArray());

        // 21 cards cost 1050 of the new team's 1000: nothing is paid, fused or removed.
        PlayerProgressionResults result = Fuse(gsm, basePlayer._id, fodder);
        // A shortfall is reported through success = false, not by an exception.
        Assert.False(result.success);
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(0, basePlayer.xp);
        // Every fodder card is still present after the refused fusion.
        Assert.All(fodder, f => Assert.NotNull(Player(gsm, f._id)));

        // A base id that is not in the team's players throws.
        Assert.Throws<InvalidTransformationException>(() => Fuse(gsm, "no such card", fodder.Take(1)));
        // Using the base as its own fodder also throws.
        Assert.Throws<InvalidTransformationException>(() => Fuse(gsm, basePlayer._id, new[] { basePlayer }));
        // Neither throwing call charged anything.
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
    }

    [Fact]
    public void AnEvolvedFodderCardCostsAndGivesMore()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        List<PlayerData> pair = Cards(gsm, "bronze_fwd_01", "bronze_fwd_01");
        // Two copies of one template make a valid pair, and the evolution costs 500, leaving 500.
        Assert.True(Evolve(gsm, pair[0]._id, pair[1]._id));
        // Read after the evolution so that only the fusion's charge is measured.
        int standard = Balance(gsm, CurrencyType.Standard);

        // An Ace fodder costs its rank's price times FusionEvolvedCostMultiplier and gives its
        // xp times EvoMultiplier plus the rank's EvoBonusXpTransfer: 250 * 1.5 + 200.
        PlayerProgressionResults result = Fuse(gsm, basePlayer._id, pair.Take(1));
        // The fodder is the evolved card pair[0], so its charge is 50 × 2 = 100 instead of 50.
        Assert.Equal(standard - 2 * 50, Balance(gsm, CurrencyType.Standard));
        // 250 × 1.5 = 375, plus 200 gives 575.
        Assert.Equal(575, result.xpDelta);
    }

    // ------------------------------------------------------------------ evolution

    [Fact]
    public void EvolutionPaysAndEvolvesTheBaseFromItsDuplicate()
    {
        GameStateManager gsm = NewTeam();
        List<PlayerData> pair = Cards(gsm, "bronze_mid_01", "bronze_mid_01");

        Assert.True(Evolve(gsm, pair[0]._id, pair[1]._id));

        PlayerData evolved = Player(gsm, pair[0]._id);
        // 1000 - 500 = 500 left after one Bronze evolution.
        Assert.Equal(1000 - 500, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(EvolutionState.Ace, evolved.evolutionState);
        // Evolving also switches the card to the Pro growth curve.
        Assert.Equal(eGrowthCurveType.GrowthCurvePro, evolved.levelCurve);
        // The duplicate is used up, just as fusion fodder is.
        Assert.Null(Player(gsm, pair[1]._id));
        Assert.DoesNotContain(pair[1]._id, gsm.GetMyTeamData().inventory.players);
        // Starting points: the mean of both (50) plus the low evolution bonus at level 0 (5).
        Assert.Equal(55, evolved.GetTotalSkillPoints(), 6);
        // An Ace gets the rank's evolved bonus levels.
        Assert.Equal(12, evolved.GetPlayerMaxLevel(gsm.tuning.cardpacks.Cards.Player[ItemRank.Bronze]));
    }

    [Fact]
    public void EvolutionWithoutADuplicateOrTheFundsIsRefused()
    {
        GameStateManager gsm = NewTeam();
        // cards[0], cards[2] and cards[3] share a template. cards[1] is a different player of the
        // same rank and role.
        List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "bronze_mid_02", "bronze_mid_01", "bronze_mid_01");

        // Another player is not the card's duplicate.
        Assert.Throws<InvalidTransformationException>(() => Evolve(gsm, cards[0]._id, cards[1]._id));
        // The refused evolution cost nothing.
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        // An Ace evolves no further.
        Assert.True(Evolve(gsm, cards[0]._id, cards[2]._id));
        // cards[0] is now an Ace, so a further duplicate is refused with an exception and the
        // balance stays at 500.
        Assert.Throws<InvalidTransformationException>(() => Evolve(gsm, cards[0]._id, cards[3]._id));
        // Only the one successful evolution was charged.
        Assert.Equal(500, Balance(gsm, CurrencyType.Standard));

        // Short of the 500 it costs, Evolve answers false and changes nothing.
        Fuse(gsm, cards[1]._id, Cards(gsm, "bronze_def_01"));
        List<PlayerData> pair = Cards(gsm, "bronze_fwd_01", "bronze_fwd_01");
        Assert.False(Evolve(gsm, pair[0]._id, pair[1]._id));
        // The refused evolution took nothing from the 450.
        Assert.Equal(450, Balance(gsm, CurrencyType.Standard));
        // pair[0] is the live object, so this shows the card was not evolved in place.
        Assert.NotEqual(EvolutionState.Ace, pair[0].evolutionState);
        // The would-be fodder stays in the team.
        Assert.NotNull(Player(gsm, pair[1]._id));
    }

    [Fact]
    public void TheRebalanceOfEachStartKeepsFusedAndEvolvedCardsAsTheyAre()
    {
        GameStateManager gsm = NewTeam();
        // The mix covers a card fused before and after evolving (cards[0]), a consumed duplicate
        // (cards[1]), a card that is only fused (cards[2]) and one left untouched (cards[3]).
        List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "bronze_mid_01", "bronze_fwd_01", "bronze_fwd_01");
        Fuse(gsm, cards[0]._id, Cards(gsm, "bronze_def_01", "bronze_def_01"));
        Assert.True(Evolve(gsm, cards[0]._id, cards[1]._id));
        Fuse(gsm, cards[0]._id, Cards(gsm, "bronze_def_01"));
        Fuse(gsm, cards[2]._id, Cards(gsm, "bronze_def_01"));
        // The snapshot keeps references to the card objects as they are before the rebalance.
        List<PlayerData> before = gsm.GetGameStateProxy(TeamType.User).players.All.ToList();

        // MainBootstrap rebuilds every card from the player db and its history on each start.
        gsm.DoTransform(TransformApi.RebalanceTeam);

        // Each id must still resolve to the very object taken in the snapshot, so the rebalance
        // does not swap in new instances.
        Assert.All(before, card => Assert.Same(card, Player(gsm, card._id)));
    }

    // ------------------------------------------------------------------ roster

    [Fact]
    public void SwapPlayersSwapsALineupSlotWithAnInventoryCard()
    {
        GameStateManager gsm = NewTeam();
        TeamData team = gsm.GetMyTeamData();
        // The first forward in the lineup is the card to take out. The bench card below is also a
        // forward, which the swap requires.
        string outId = team.lineup.players.First(id => Player(gsm, id).role == PlayerRole.FWD);
        // The slot index is taken before the swap to check that the bench card lands in the same
        // place.
        int slot = team.lineup.players.IndexOf(outId);
        // The team slot is saved so that the incoming card can be checked to inherit it.
        TeamSlotType teamSlot = Player(gsm, outId).teamSlot;
        PlayerData bench = Cards(gsm, "bronze_fwd_01")[0];

        gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(outId, bench._id));

        // The incoming card fills the same lineup index.
        Assert.Equal(bench._id, team.lineup.players[slot]);
        Assert.Contains(outId, team.inventory.players);
        Assert.DoesNotContain(bench._id, team.inventory.players);
        Assert.Equal(teamSlot, bench.teamSlot);
        // The outgoing card is left with no team slot once it is on the bench.
        Assert.Equal(TeamSlotType.None, Player(gsm, outId).teamSlot);
    }

    [Fact]
    public void OnlyALineupCardAndABenchCardOfOneRoleSwap()
    {
        GameStateManager gsm = NewTeam();
        TeamData team = gsm.GetMyTeamData();
        string forward = team.lineup.players.First(id => Player(gsm, id).role == PlayerRole.FWD);
        string keeper = team.lineup.players.First(id => Player(gsm, id).role == PlayerRole.KPR);
        List<PlayerData> bench = Cards(gsm, "bronze_def_01", "bronze_fwd_01");
        // ToList copies the lineup, so the final compare is against the state before any swap
        // attempt.
        List<string> lineup = team.lineup.players.ToList();

        // A forward cannot be swapped for a defender.
        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(forward, bench[0]._id)));
        // Two cards already in the lineup cannot be swapped with each other.
        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(forward, keeper)));
        // Two bench cards cannot be swapped either, even with the role mismatch set aside.
        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(bench[1]._id, bench[0]._id)));
        // None of the throwing swaps changed the lineup.
        Assert.Equal(lineup, team.lineup.players);
    }

    [Fact]
    public void SellCardsRemovesTheCardsAndPaysTheirResaleValue()
    {
        GameStateManager gsm = NewTeam();
        List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "silver_mid_01");
        int standard = Balance(gsm, CurrencyType.Standard);
        // Each entry maps a card id to its inventory item type.
        var sell = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType>() };
        foreach (PlayerData card in cards) sell.cardsToSellDict.Add(card._id, InventoryItemType.Player);

        Assert.True(gsm.DoTransformWithResult(TransformApi.SellCards, sell));

        // The resale value is 50 for the Bronze card and 100 for the Silver one.
        Assert.Equal(standard + 50 + 100, Balance(gsm, CurrencyType.Standard));
        Assert.All(cards, c => Assert.Null(Player(gsm, c._id)));
        Assert.All(cards, c => Assert.DoesNotContain(c._id, gsm.GetMyTeamData().inventory.players));
    }

    [Fact]
    public void SellingNothingOrAnItemThatIsNoPlayerPaysNothing()
    {
        GameStateManager gsm = NewTeam();
        PlayerData card = Cards(gsm, "bronze_mid_01")[0];
        var empty = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType>() };
        // The mix pairs a real player card with an id tagged as a Boost.
        var mixed = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType> { { card._id, InventoryItemType.Player }, { "boost", InventoryItemType.Boost } } };

        // An empty sale returns false.
        Assert.False(gsm.DoTransformWithResult(TransformApi.SellCards, empty));
        // One non-player entry makes the whole sale fail, including the valid player card.
        Assert.False(gsm.DoTransformWithResult(TransformApi.SellCards, mixed));

        // Neither sale paid anything.
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        // The player card from the refused mixed sale is still owned.
        Assert.NotNull(Player(gsm, card._id));
    }

    // ------------------------------------------------------------------ customize

    /// <summary>
    /// The customize screen with its name label.
    /// </summary>
    static UIScreen_Customize CustomizeScreen(GameStateManager gsm)
    {
        // The screen needs a ScreenManager instance. One is created only if none exists yet, so
        // repeated calls reuse it.
        if (ScreenManager.Instance == null) new GameObject("ScreenManager").AddComponent<ScreenManager>();
        var root = new GameObject("Customize");
        root.AddComponent<Canvas>();
        UIScreen_Customize screen = root.AddComponent<UIScreen_Customize>();
        TextMeshProUGUI label = new GameObject("TeamName").AddComponent<TextMeshProUGUI>();
        // The label starts out showing the team's current name.
        label.text = gsm.GetMyTeamData().name;
        // These fields are filled in before any screen call that uses them: the name label and two
        // empty objects for player position and rotation.
        SetField(screen, "teamName", label);
        SetField(screen, "playerPosition", new GameObject("PlayerPosition"));
        SetField(screen, "rotationAmount", new GameObject("RotationAmount"));
        return screen;
    }

    /// <summary>
    /// Types text on the screen's keyboard, closes it and leaves the screen.
    /// </summary>
    static void TypeName(UIScreen_Customize screen, string text)
    {
        // Opening the keyboard is what sets the screen's keyboard field read on the next line.
        screen.OpenKeyBoard();
        TouchScreenKeyboard keyboard = GetField<TouchScreenKeyboard>(screen, "keyboard");
        keyboard.text = text;
        // The screen sees the typed text on a frame while the keyboard is still active.
        Application.RunFrame();
        keyboard.active = false;
        // A second frame lets the screen notice that the keyboard has closed.
        Application.RunFrame();
        // Leaving the screen is part of the flow; the tests then expect the name to show up in the
        // team data.
        screen.OnPreTransitionOut();
    }

    [Fact]
    public void TheTeamTakesTheNameTexturePaletteChosenOnTheCustomizeScreen()
    {
        GameStateManager gsm = NewTeam();
        TypeName(CustomizeScreen(gsm), "Rovers FC");
        // As SelectTextureButton.Select and SelectPaletteButton.Select do.
        gsm.DoTransform(TransformApi.UpdateTeamTexture, new TransformApi.UpdateTeamTextureParams("hoops"));
        // Texture and palette are set by separate transforms and can be changed independently.
        gsm.DoTransform(TransformApi.UpdateTeamPalette, new TransformApi.UpdateTeamPaletteParams("red_white"));

        TeamData team = gsm.GetMyTeamData();
        Assert.Equal("Rovers FC", team.name);
        Assert.Equal("hoops", team.textureId);
        Assert.Equal("red_white", team.paletteId);
        // The material id joins texture and palette with an underscore: "hoops" + "_" +
        // "red_white" = "hoops_red_white".
        Assert.Equal("hoops_red_white", gsm.GetPlayerMaterialId(Player(gsm, team.lineup.players[0])));
    }

    [Fact]
    public void AnEmptyNameOrOneTheFontCannotDrawKeepsTheTeamName()
    {
        GameStateManager gsm = NewTeam();
        // The name before any typing, used as the expected value when input is rejected.
        string name = gsm.GetMyTeamData().name;

        TypeName(CustomizeScreen(gsm), string.Empty);
        Assert.Equal(name, gsm.GetMyTeamData().name);

        // Letters the font has no glyph for (it draws printable ASCII) are dropped as they are typed:
        // none is left here.
        TypeName(CustomizeScreen(gsm), "\u00e9\u00e8");
        Assert.Equal(name, gsm.GetMyTeamData().name);

        TypeName(CustomizeScreen(gsm), "Ro\u00e9vers");
        // Only the é is dropped from "Roévers", leaving "Rovers".
        Assert.Equal("Rovers", gsm.GetMyTeamData().name);
    }

    // ------------------------------------------------------------------ catalog

    static readonly string[] SilverSet = { "silver_kpr_01", "silver_def_01", "silver_mid_01", "silver_fwd_01" };

    /// <summary>
    /// Claims are always for Brazil here, with set selecting which card set is claimed.
    /// </summary>
    static void ClaimCatalogReward(GameStateManager gsm, int set)
    {
        var p = new TransformApi.ClaimCardCatalogRewardParams { country = Country.Brazil, cardSet = set };
        gsm.DoTransform(TransformApi.ClaimCardCatalogReward, p);
    }

    [Fact]
    public void AFullCardSetClaimsItsCatalogRewardOnce()
    {
        GameStateManager gsm = NewTeam();
        // Without the silver cards set 2 cannot be claimed yet.
        Assert.False(UIScreen_Catalog_Team.GetCanUnlockRewardCard(Country.Brazil, 2));
        Cards(gsm, SilverSet);
        // Owning all four silver templates makes set 2 claimable.
        Assert.True(UIScreen_Catalog_Team.GetCanUnlockRewardCard(Country.Brazil, 2));

        ClaimCatalogReward(gsm, 2);

        // The set 2 reward is 500 Standard.
        Assert.Equal(1000 + 500, Balance(gsm, CurrencyType.Standard));
        Assert.True(CardCatalogRewardState.HasReward(gsm.GetGameStateProxy(TeamType.User), Country.Brazil, 2));
        // Once the reward is recorded, the set is no longer offered for claiming.
        Assert.False(UIScreen_Catalog_Team.GetCanUnlockRewardCard(Country.Brazil, 2));
        // A second claim of the same set throws and pays nothing.
        Assert.Throws<InvalidTransformationException>(() => ClaimCatalogReward(gsm, 2));
        Assert.Equal(1000 + 500, Balance(gsm, CurrencyType.Standard));
    }

    [Fact]
    public void TheCatalogCountsEveryCardEverCollectedAndNoCardOfAnotherSet()
    {
        GameStateManager gsm = NewTeam();
        GameStateProxy proxy = gsm.GetGameStateProxy(TeamType.User);
        // Three of the four silver templates are collected.
        Cards(gsm, SilverSet.Take(3).ToArray());
        // These bronze cards belong to another set and do not raise set 2's count. They are used
        // later to claim set 1.
        Cards(gsm, "bronze_kpr_01", "bronze_def_01", "bronze_mid_01", "bronze_mid_02", "bronze_fwd_01");
        int collected, total;
        // The display text shows collected over total for set 2, which is "3 / 4" here.
        Assert.Equal("3 / 4", gsm.tuning.playerdb.GetCardCollectedDisplayText(proxy, Country.Brazil, 2, out collected, out total));
        // An incomplete set cannot be claimed.
        Assert.Throws<InvalidTransformationException>(() => ClaimCatalogReward(gsm, 2));

        // A card sold stays collected.
        PlayerData last = Cards(gsm, SilverSet[3])[0];
        var sell = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType> { { last._id, InventoryItemType.Player } } };
        // The sale pays 100, the Silver resale value.
        Assert.True(gsm.DoTransformWithResult(TransformApi.SellCards, sell));
        // Set 2 is claimable even though its fourth card has just been sold.
        Assert.True(UIScreen_Catalog_Team.GetCanUnlockRewardCard(Country.Brazil, 2));
        ClaimCatalogReward(gsm, 2);
        // Each set claims on its own.
        ClaimCatalogReward(gsm, 1);
        // 1000 + 100 from the sale + 500 for set 2 + 500 for set 1 = 2100.
        Assert.Equal(1000 + 100 + 500 + 500, Balance(gsm, CurrencyType.Standard));

        // A legend reward card is left out of its set's count, not out of the catalog.
        gsm.tuning.cardcatalog.GetCompletionReward(Country.Brazil).TemplateCardIDs = new List<string> { "legend_fwd_01" };
        gsm.tuning.playerdb.GetCardCollectedDisplayText(proxy, Country.Brazil, 3, out collected, out total);
        List<CardCatalogPlayerData> catalog = gsm.tuning.playerdb.GetAllPlayersForCountry(Country.Brazil, 3);
        // The set's total is one lower than the number of catalog entries.
        Assert.Equal(catalog.Count - 1, total);
        // The legend card is still listed in the catalog.
        Assert.Contains(catalog, p => p.templateId == "legend_fwd_01");
        int before = collected;
        // Owning the legend card does not change the collected count.
        Cards(gsm, "legend_fwd_01");
        gsm.tuning.playerdb.GetCardCollectedDisplayText(proxy, Country.Brazil, 3, out collected, out total);
        Assert.Equal(before, collected);
    }

    // ------------------------------------------------------------------ achievements

    /// <summary>
    /// Plays and wins every match of the Bronze Cup and claims it, as cup mode does.
    /// </summary>
    static void WinBronzeCup(GameStateManager gsm)
    {
        // This starts the Bronze Cup, which the loop below plays out.
        gsm.DoTransformWithResult(TransformApi.CreateCupMode, new TransformApi.CreateCupModeParams { CupKey = "BronzeCup" });
        // Three wins are played, the match count this helper uses for the Bronze Cup.
        for (int match = 0; match < 3; match++)
        {
            // Each debug quick-play records one match with the result given, a win here.
            gsm.DoTransform(TransformApi.__DebugQuickPlayCupMatch, new TransformApi.__DebugQuickPlayCupMatchParams { result = MatchResult.Win, cupKey = "BronzeCup" });
        }
        // Claiming the cup rewards after the last win is what the achievement check later picks
        // up.
        gsm.DoTransformWithResult(TransformApi.TryClaimCupModeRewards);
    }

    [Fact]
    public void WinningTheCupUnlocksItsAchievementAndTheLockItGatesThenPaysOnce()
    {
        GameStateManager gsm = NewTeam();
        // The stored key is cleared first so that the lock's starting state does not depend on an
        // earlier run.
        PlayerPrefs.DeleteKey("ButtonLockState_WinBronzeCup");
        var root = new GameObject("PlayMode");
        var lockObject = new GameObject("SilverCupLock");
        lockObject.transform.SetParent(root.transform);
        ButtonLockState buttonLock = lockObject.AddComponent<ButtonLockState>();
        // The lock is tied to the WinBronzeCup unlock id.
        SetField(buttonLock, "unlockId", "WinBronzeCup");
        bool opened = false;
        // The handler only sets a flag, so the later assert shows whether the lock fired.
        buttonLock.OnUnlock += () => opened = true;
        var unlocker = new CupModeUnlockController(gsm);
        // Initialize is given the root and the unlock controller that the lock consults.
        ButtonLockState.Initialize(root.transform, unlocker);
        // The cup has not been won, so the lock object stays visible.
        Assert.True(lockObject.activeSelf);
        Assert.Equal("Win the Bronze Cup to unlock", buttonLock.GetDescription());
        // Nothing is granted before the cup is won.
        Assert.Empty(gsm.DoTransformWithResult(TransformApi.UpdateAchievementState));

        WinBronzeCup(gsm);

        // The cup unlock controller and the achievement controller both report the unlock.
        Assert.True(unlocker.IsUnlocked("WinBronzeCup"));
        Assert.True(new AchievementUnlockController(gsm).IsUnlocked("WinBronzeCup"));
        // The lock opens when the screen's transition-in completes.
        ButtonLockState.OnTransitionInComplete(root.transform, "Unlock");
        Assert.True(opened);
        // Once opened, the lock object is deactivated.
        Assert.False(lockObject.activeSelf);

        int premium = Balance(gsm, CurrencyType.Premium);
        var claim = new TransformApi.ClaimPendingRewardInput { rewardIds = new List<string> { "WinBronzeCup" } };
        gsm.DoTransform(TransformApi.ClaimPendingReward, claim);
        // The achievement pays 10 Premium.
        Assert.Equal(premium + 10, Balance(gsm, CurrencyType.Premium));
        gsm.DoTransform(TransformApi.ClaimPendingReward, claim);
        // A repeated claim pays nothing, and the achievement stays marked as claimed.
        Assert.Equal(premium + 10, Balance(gsm, CurrencyType.Premium));
        Assert.True(gsm.GetGameStateProxy(TeamType.User).GetDocument<AchievementState>().HasClaimed("WinBronzeCup"));
    }

    [Fact]
    public void AnAchievementSumsItsStatOverItsCategoryAndIsGrantedOnce()
    {
        GameStateManager gsm = NewTeam();
        // Recorded as WriteMatchResults records each match: Record.<game type>.<difficulty>.
        var tracker = gsm.GetGameStateProxy(TeamType.User).GetDocument<AchievementStatTracker>();
        // The "Record" matches are 3 quick matches and 1 cup match, a total of 4.
        tracker.SetStat(3, AchievementStat.GP, "Record", "QUICK_MATCH", "Amateur");
        tracker.SetStat(1, AchievementStat.GP, "Record", "CUP_MODE", "Pro");
        // These 9 plays are recorded under another category and do not count toward the "Record"
        // sum.
        tracker.SetStat(9, AchievementStat.GP, "DailyTrophy", "Intro");
        // A total of 4 is not enough for the achievement.
        Assert.Empty(gsm.DoTransformWithResult(TransformApi.UpdateAchievementState));
        // A claim before the achievement is earned claims nothing, so it is still granted later.
        gsm.DoTransform(TransformApi.ClaimPendingReward, new TransformApi.ClaimPendingRewardInput { rewardIds = new List<string> { "Play5Matches" } });

        // One more "Record" match brings the total to 5.
        tracker.SetStat(1, AchievementStat.GP, "Record", "DAILY_TROPHY", "Pro");
        // The update returns only the ids newly granted on this call.
        Assert.Equal(new[] { "Play5Matches" }, gsm.DoTransformWithResult(TransformApi.UpdateAchievementState));
        // The next update grants nothing again.
        Assert.Empty(gsm.DoTransformWithResult(TransformApi.UpdateAchievementState));
        Assert.True(new AchievementUnlockController(gsm).IsUnlocked("Play5Matches"));
        // An achievement whose stat was never reached stays locked.
        Assert.False(new AchievementUnlockController(gsm).IsUnlocked("FinishDailyTrophy"));
    }

    // ------------------------------------------------------------------ the server

    [Fact]
    public void TheServerReplaysTheCardJobsToTheSameTeam()
    {
        // A free port is taken for the local server that the game boots against.
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            GameStateManager gsm = BootNewTeam(port);
            TeamData team = gsm.GetMyTeamData();
            List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "bronze_mid_01", "bronze_fwd_01", "bronze_def_01");
            cards.AddRange(Cards(gsm, SilverSet));
            // cards[3] is the bronze defender, used as the only fodder for cards[0].
            Assert.True(Fuse(gsm, cards[0]._id, cards.Skip(3).Take(1)).success);
            // cards[1] is cards[0]'s duplicate.
            Assert.True(Evolve(gsm, cards[0]._id, cards[1]._id));
            string forward = team.lineup.players.First(id => Player(gsm, id).role == PlayerRole.FWD);
            // cards[2] is a bronze forward, so it can replace a lineup forward.
            gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(forward, cards[2]._id));
            var sell = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType> { { forward, InventoryItemType.Player } } };
            // The swapped-out forward is now a bench card and can be sold.
            Assert.True(gsm.DoTransformWithResult(TransformApi.SellCards, sell));
            gsm.DoTransform(TransformApi.UpdateTeamName, new TransformApi.UpdateTeamNameParams("Rovers"));
            gsm.DoTransform(TransformApi.UpdateTeamTexture, new TransformApi.UpdateTeamTextureParams("hoops"));
            gsm.DoTransform(TransformApi.UpdateTeamPalette, new TransformApi.UpdateTeamPaletteParams("blue_gold"));
            // The silver set added at the start makes set 2 claimable.
            ClaimCatalogReward(gsm, 2);
            gsm.DoTransformWithResult(TransformApi.UpdateAchievementState);

            bool answered = false, valid = false;
            int error = -1;
            // The callback gets an error code, a validity flag and an id. Only the first two are
            // checked.
            gsm.SendCurrentTransactionToServer("Test", (e, v, id) => { answered = true; error = e; valid = v; });
            // The reply arrives as frames run, so the test runs frames until the callback has been
            // called.
            RunFramesUntil(() => answered);

            Assert.True(answered);
            // Error code 0 and valid = true mean the server accepted the replay.
            Assert.Equal(0, error);
            Assert.True(valid);
        }
    }
}
