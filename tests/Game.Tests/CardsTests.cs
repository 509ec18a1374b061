using System.Collections.Generic;
using System.IO;
using System.Linq;
using dalnevex.soccer;
using TMPro;
using UnityEngine;
using Xunit;
using ZendaTro;

// Team and cards (issue 10): fusion, evolution, the roster, customizing the team, the card
// catalog and achievements, each through the calls its screen makes (UIScreen_Upgrade,
// UIScreen_PlayerInfo, UIScreen_Customize, UIScreen_Catalog_Team, the unlock controllers), on a new
// team made as the game makes it on boot.
public class CardsTests
{
    static GameStateManager NewTeam([System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        Application.dataPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../003_Interactivity"));
        Application.persistentDataPath = Directory.CreateTempSubdirectory("cardstests").FullName;
        if (DebugManager.GetDebugManager() == null) new GameObject(DebugManager.GameObjectName).AddComponent<DebugManager>();
        dortelor.game.BuildConfig.Load();
        Sky.TuningCache.Instance.Init();
        Sky.TuningCache.Instance.PopulateLocalTuningCache();
        Sky.TuningCache.Instance.LoadCachedTuningFromDisk();
        Manager<GameStateManager>.Instance.Terminate();
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        gsm.OnTuningLoaded(Sky.TuningCache.Instance.tuningData);
        gsm.LoadGamestateFromServer(null);
        return gsm;
    }

    /// <summary>
    /// New cards in the inventory, made as the debug tools make them.
    /// </summary>
    static List<PlayerData> Cards(GameStateManager gsm, params string[] templateIds)
    {
        var p = new TransformApi.__DebugDebugCreatePlayersParams { _templateIDs = templateIds.ToList() };
        return gsm.DoTransformWithResult<List<PlayerData>, TransformApi.__DebugDebugCreatePlayersParams>(TransformApi.__DebugCreatePlayersList, p);
    }

    static PlayerData Player(GameStateManager gsm, string id)
    {
        return gsm.GetGameStateProxy(TeamType.User).players[id];
    }

    static int Balance(GameStateManager gsm, CurrencyType type)
    {
        int amount;
        gsm.GetGameStateProxy(TeamType.User).user.currency.balance.TryGetValue(type, out amount);
        return amount;
    }

    static PlayerProgressionResults Fuse(GameStateManager gsm, string baseId, IEnumerable<PlayerData> fodder)
    {
        var prms = new TransformApi.FuseParams { basePlayerID = baseId, fodderPlayerIDs = fodder.Select(x => x._id).ToList() };
        return gsm.DoTransformWithResult(TransformApi.Fuse, prms);
    }

    static bool Evolve(GameStateManager gsm, string baseId, string fodderId)
    {
        var prms = new TransformApi.EvoParams { basePlayerID = baseId, fodderPlayerID = fodderId };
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
        Assert.Equal(1000 - 2 * 50, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(2 * 250, result.xpDelta);
        Assert.Equal(500, basePlayer.xp);
        Assert.Equal(3, result.levelDelta);
        Assert.True(basePlayer.GetTotalSkillPoints() > 50);
        TeamData team = gsm.GetMyTeamData();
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
        Assert.Equal(10, basePlayer.GetLevel(levels));
        Assert.Equal(3250, basePlayer.xp);
        // UIScreen_PlayerInfo offers Train only below the cap.
        Assert.True(basePlayer.IsPlayerAtMaxLevelForRank(levels, bronze));

        int standard = Balance(gsm, CurrencyType.Standard);
        PlayerProgressionResults more = Fuse(gsm, basePlayer._id, Cards(gsm, "bronze_def_01"));
        Assert.Equal(0, more.xpDelta);
        Assert.Equal(0, more.levelDelta);
        Assert.Equal(standard - 50, Balance(gsm, CurrencyType.Standard));
    }

    [Fact]
    public void FusionWithoutTheFundsOrWithUnknownCardsIsRefused()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        List<PlayerData> fodder = Cards(gsm, Enumerable.Repeat("bronze_def_01", 21).ToArray());

        // 21 cards cost 1050 of the new team's 1000: nothing is paid, fused or removed.
        PlayerProgressionResults result = Fuse(gsm, basePlayer._id, fodder);
        Assert.False(result.success);
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(0, basePlayer.xp);
        Assert.All(fodder, f => Assert.NotNull(Player(gsm, f._id)));

        Assert.Throws<InvalidTransformationException>(() => Fuse(gsm, "no such card", fodder.Take(1)));
        Assert.Throws<InvalidTransformationException>(() => Fuse(gsm, basePlayer._id, new[] { basePlayer }));
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
    }

    [Fact]
    public void AnEvolvedFodderCardCostsAndGivesMore()
    {
        GameStateManager gsm = NewTeam();
        PlayerData basePlayer = Cards(gsm, "bronze_mid_01")[0];
        List<PlayerData> pair = Cards(gsm, "bronze_fwd_01", "bronze_fwd_01");
        Assert.True(Evolve(gsm, pair[0]._id, pair[1]._id));
        int standard = Balance(gsm, CurrencyType.Standard);

        // An Ace fodder costs its rank's price times FusionEvolvedCostMultiplier and gives its
        // xp times EvoMultiplier plus the rank's EvoBonusXpTransfer: 250 * 1.5 + 200.
        PlayerProgressionResults result = Fuse(gsm, basePlayer._id, pair.Take(1));
        Assert.Equal(standard - 2 * 50, Balance(gsm, CurrencyType.Standard));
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
        Assert.Equal(1000 - 500, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(EvolutionState.Ace, evolved.evolutionState);
        Assert.Equal(eGrowthCurveType.GrowthCurvePro, evolved.levelCurve);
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
        List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "bronze_mid_02", "bronze_mid_01", "bronze_mid_01");

        // Another player is not the card's duplicate.
        Assert.Throws<InvalidTransformationException>(() => Evolve(gsm, cards[0]._id, cards[1]._id));
        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        // An Ace evolves no further.
        Assert.True(Evolve(gsm, cards[0]._id, cards[2]._id));
        Assert.Throws<InvalidTransformationException>(() => Evolve(gsm, cards[0]._id, cards[3]._id));
        Assert.Equal(500, Balance(gsm, CurrencyType.Standard));

        // Short of the 500 it costs, Evolve answers false and changes nothing.
        Fuse(gsm, cards[1]._id, Cards(gsm, "bronze_def_01"));
        List<PlayerData> pair = Cards(gsm, "bronze_fwd_01", "bronze_fwd_01");
        Assert.False(Evolve(gsm, pair[0]._id, pair[1]._id));
        Assert.Equal(450, Balance(gsm, CurrencyType.Standard));
        Assert.NotEqual(EvolutionState.Ace, pair[0].evolutionState);
        Assert.NotNull(Player(gsm, pair[1]._id));
    }

    // ------------------------------------------------------------------ roster

    [Fact]
    public void SwapPlayersSwapsALineupSlotWithAnInventoryCard()
    {
        GameStateManager gsm = NewTeam();
        TeamData team = gsm.GetMyTeamData();
        string outId = team.lineup.players.First(id => Player(gsm, id).role == PlayerRole.FWD);
        int slot = team.lineup.players.IndexOf(outId);
        TeamSlotType teamSlot = Player(gsm, outId).teamSlot;
        PlayerData bench = Cards(gsm, "bronze_fwd_01")[0];

        gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(outId, bench._id));

        Assert.Equal(bench._id, team.lineup.players[slot]);
        Assert.Contains(outId, team.inventory.players);
        Assert.DoesNotContain(bench._id, team.inventory.players);
        Assert.Equal(teamSlot, bench.teamSlot);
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
        List<string> lineup = team.lineup.players.ToList();

        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(forward, bench[0]._id)));
        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(forward, keeper)));
        Assert.Throws<InvalidTransformationException>(() => gsm.DoTransform(TransformApi.SwapPlayers, new TransformApi.SwapRequest(bench[1]._id, bench[0]._id)));
        Assert.Equal(lineup, team.lineup.players);
    }

    [Fact]
    public void SellCardsRemovesTheCardsAndPaysTheirResaleValue()
    {
        GameStateManager gsm = NewTeam();
        List<PlayerData> cards = Cards(gsm, "bronze_mid_01", "silver_mid_01");
        int standard = Balance(gsm, CurrencyType.Standard);
        var sell = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType>() };
        foreach (PlayerData card in cards) sell.cardsToSellDict.Add(card._id, InventoryItemType.Player);

        Assert.True(gsm.DoTransformWithResult(TransformApi.SellCards, sell));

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
        var mixed = new TransformApi.SellCardParams { cardsToSellDict = new SortedDictionary<string, InventoryItemType> { { card._id, InventoryItemType.Player }, { "boost", InventoryItemType.Boost } } };

        Assert.False(gsm.DoTransformWithResult(TransformApi.SellCards, empty));
        Assert.False(gsm.DoTransformWithResult(TransformApi.SellCards, mixed));

        Assert.Equal(1000, Balance(gsm, CurrencyType.Standard));
        Assert.NotNull(Player(gsm, card._id));
    }
}
