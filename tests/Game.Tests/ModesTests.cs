using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ClientInterfaces;
using dalnevex.soccer;
using UnityEngine;
using Xunit;
using ZendaTro;

// The game modes through the view models and managers the screens call, on a game booted
// as stubs/Player starts it against the server stand-in: the daily reward, the daily trophy, cup
// mode and a tournament, then the rules they rest on.
public class ModesTests : TestGame
{
    // A Monday at 21:00 UTC: the first hour of a day of the tuning's reward week, which starts on
    // Mondays at 20:00 UTC.
    static readonly DateTime Monday = new DateTime(2030, 6, 3, 21, 0, 0, DateTimeKind.Utc);

    readonly int port = FreePort();
    readonly SkyServer server;
    Process serverProcess;
    GameStateManager game;

    /// <summary>
    /// Boots a new install against a server stand-in of its own: the game with a new team.
    /// </summary>
    public ModesTests()
    {
        server = SkyServer.Start(port);
        game = BootNewTeam(port);
    }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
        if (serverProcess != null)
        {
            serverProcess.Kill();
            serverProcess.WaitForExit();
        }
    }

    // ------------------------------------------------------------------ daily reward

    [Fact]
    public void TheDailyRewardPaysTheDaysRewardOnceADay()
    {
        IDailyReward daily = InterfaceInjector.GetInterface<IDailyReward>();
        using (new ServerTime.FreezeGun(Monday))
        {
            // The screen asks first: with no card yet, asking starts the reward cycle.
            Assert.Equal(DailyRewardClaimResult.OK, daily.CanClaimDailyReward());
            int standard = Balance(game, CurrencyType.Standard);

            GeneralReward reward;
            Assert.True(daily.ClaimRewardForCurrentDay(out reward));

            List<DailyRewardTuningData.Reward> rewards;
            daily.GetRewardList(out rewards);
            Assert.Equal(rewards[0].Rewards.Currency[CurrencyType.Standard], reward.Currency[CurrencyType.Standard]);
            Assert.Equal(standard + reward.Currency[CurrencyType.Standard], Balance(game, CurrencyType.Standard));
            Assert.Equal(1, daily.GetRewardedDays());
        }
        using (new ServerTime.FreezeGun(Monday.AddHours(22)))
        {
            // The claimed day's period has not ended yet (reported as "expired", as the state's
            // comment says), and the transform refuses the claim too.
            Assert.Equal(DailyRewardClaimResult.ErrorRewardExpired, daily.CanClaimDailyReward());
            Assert.Throws<InvalidTransformationException>(() => { GeneralReward again; daily.ClaimRewardForCurrentDay(out again); });
            Assert.Equal(1, daily.GetRewardedDays());
        }

        // The screen opens the info pop-up from a day's card; day 3 gives energy, which has no
        // currency, pack or player card to show.
        List<DailyRewardTuningData.Reward> list;
        daily.GetRewardList(out list);
        GeneralReward energy = list[2].Rewards;
        DailyRewardCard day = RewardCard();
        day.Init(3, energy, false, null, DateTime.MaxValue);
        DailyRewardInfo info = new GameObject("RewardInfo").AddComponent<DailyRewardInfo>();
        SetField(info, "rewardTitle", new GameObject("Title").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(info, "rewardDesc", new GameObject("Desc").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(info, "dailyRewardCard", RewardCard());
        SetField(info, "animLength", 0.1f);
        SetField(info, "animCurve", new AnimationCurve());
        UnityEngine.UI.VerticalLayoutGroup layout = info.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        SetField(info, "layoutGroup", layout);
        info.Init("Day 3", energy, false, day.GetRewardPosition(), day.GetRewardScale());
        Assert.True(RunFramesUntil(() => layout.enabled));
    }

    /// <summary>
    /// The prefab's currency view; the engine stand-in creates a component with its constructor
    /// without arguments, which the view lacks.
    /// </summary>
    class RewardView : CurrencyRewardView
    {
        public RewardView() : base(0) { }
    }

    /// <summary>
    /// A daily reward card as the screen's prefab gives it, without art.
    /// </summary>
    static DailyRewardCard RewardCard()
    {
        DailyRewardCard card = new GameObject("DailyRewardCard").AddComponent<DailyRewardCard>();
        SetField(card, "dayText", new GameObject("Day").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(card, "PremiumReward", new GameObject("Premium").AddComponent<RewardView>());
        SetField(card, "StandardReward", new GameObject("Standard").AddComponent<RewardView>());
        SetField(card, "cardPack", new GameObject("CardPack"));
        SetField(card, "cardProxy", new GameObject("CardProxy").AddComponent<CardProxyCatalogCountry>());
        return card;
    }

    [Fact]
    public void EachLaterDayPaysTheNextRewardInTurnAndAWeekLaterANewCardStarts()
    {
        IDailyReward daily = InterfaceInjector.GetInterface<IDailyReward>();
        List<DailyRewardTuningData.Reward> rewards;
        daily.GetRewardList(out rewards);
        // Monday, Tuesday, then Thursday: a missed day does not skip a reward of the list.
        DateTime[] days = { Monday, Monday.AddDays(1), Monday.AddDays(3) };
        for (int i = 0; i < days.Length; i++)
        {
            using (new ServerTime.FreezeGun(days[i]))
            {
                Assert.Equal(DailyRewardClaimResult.OK, daily.CanClaimDailyReward());
                GeneralReward reward;
                Assert.True(daily.ClaimRewardForCurrentDay(out reward));
                Assert.Same(rewards[i].Rewards, reward);
            }
        }
        List<int> claimedDays;
        daily.GetClaimedDays(out claimedDays);
        Assert.Equal(new[] { 0, 1, 3 }, claimedDays);
        Assert.Equal(Monday.Date.AddDays(7).AddHours(20), daily.GetEndDate().DateTime);

        // The card ends with its week; the next Monday the screen's question starts a new card.
        using (new ServerTime.FreezeGun(Monday.AddDays(7)))
        {
            Assert.Equal(DailyRewardClaimResult.OK, daily.CanClaimDailyReward());
            Assert.Equal(0, daily.GetRewardedDays());
            GeneralReward reward;
            Assert.True(daily.ClaimRewardForCurrentDay(out reward));
            Assert.Same(rewards[0].Rewards, reward);
        }
    }

    [Fact]
    public void ACardStartedMidWeekEndsWithTheWeekAndRefusesADayClaimedTwice()
    {
        IDailyReward daily = InterfaceInjector.GetInterface<IDailyReward>();
        DateTime wednesday = Monday.AddDays(2);
        using (new ServerTime.FreezeGun(wednesday))
        {
            Assert.Equal(DailyRewardClaimResult.OK, daily.CanClaimDailyReward());
            GeneralReward reward;
            Assert.True(daily.ClaimRewardForCurrentDay(out reward));
            Assert.Equal(Monday.Date.AddDays(7).AddHours(20), daily.GetEndDate().DateTime);
        }
        using (new ServerTime.FreezeGun(wednesday.AddHours(2)))
        {
            // The card's days count from Wednesday: the day just claimed is refused as claimed.
            Assert.Equal(DailyRewardClaimResult.ErrorRewardClaimed, daily.CanClaimDailyReward());
        }
        using (new ServerTime.FreezeGun(wednesday.AddDays(1)))
        {
            GeneralReward reward;
            Assert.True(daily.ClaimRewardForCurrentDay(out reward));
            List<int> claimedDays;
            daily.GetClaimedDays(out claimedDays);
            Assert.Equal(new[] { 0, 1 }, claimedDays);
        }
    }

    /// <summary>
    /// A match as the screens play it, won or lost by the given score: UIScreen_PreMatchFlow makes
    /// the match input with the chosen opponent, MatchFlowUIBehaviour.MatchExitHelper writes the
    /// result.
    /// </summary>
    TransformApi.WriteMatchResultsOutParams PlayMatch(GameType type, GameStateData opponent, string difficulty, int goals, int opponentGoals, string cupOpponentId = "", string tournamentId = "")
    {
        GameStateProxy user = game.GetGameStateProxy(TeamType.User);
        TeamData opponentTeam = opponent.GetDocument<TeamData>();
        var input = new TransformApi.CreateMatchInputParams();
        input.gameType = type;
        input.matchID = string.Empty;
        input.teams = new TeamTypesDict<MatchInputData.Team>();
        input.teams[TeamType.User] = new MatchInputData.Team { id = user.id, name = user.userTeam.name, record = user.userTeam.record };
        input.teams[TeamType.Opponent] = new MatchInputData.Team { id = opponent._id, name = opponentTeam.name, record = opponentTeam.record, cupModeId = cupOpponentId };
        input.difficulty = difficulty;
        input.tournamentId = tournamentId;
        input.StartTime = new SportsTimeTicks(ServerTime.UtcNow);
        MatchResultsFileCache.Clear();
        Assert.True(game.DoTransformWithResult<bool, TransformApi.CreateMatchInputParams>(TransformApi.CreateMatchInput, input));
        game.DoTransform(TransformApi.IncrementGamesCount);

        var result = new TransformApi.WriteMatchResultsParams
        {
            matchResult = goals > opponentGoals ? MatchResult.Win : goals < opponentGoals ? MatchResult.Loss : MatchResult.Draw,
            opponentRecord = opponentTeam.record,
            goals = goals,
            opponentGoals = opponentGoals
        };
        MatchResultsFileCache.Save(result);
        return MatchResultsFileCache.Write(result);
    }

    // ------------------------------------------------------------------ daily trophy

    /// <summary>
    /// UIScreen_DailyTrophy.StartNewTrophy: opponents named from the tuning's team names, then the
    /// CreateDailyTrophy transform.
    /// </summary>
    void StartNewTrophy(DailyTrophyType type)
    {
        var create = new TransformApi.CreateDailyTrophyParams();
        create.dailyTrophyType = type;
        create.opponents = new List<DailyTrophyTeam>();
        var random = new dortelor.tech.hhRandom();
        var usedNames = new List<string>();
        for (int i = 0; i < game.tuning.dailytrophy.Setup.TableSize - 1; i++)
        {
            DailyTrophyTeam team = DailyTrophyTeam.Create(game.tuning.teamnames.TeamNames, random, usedNames);
            usedNames.Add(team.name);
            create.opponents.Add(team);
        }
        game.DoTransform(TransformApi.CreateDailyTrophy, create);
    }

    /// <summary>
    /// The trophy's matches as UIScreen_Main plays them: an opponent from the local matchmaker at the
    /// trophy type's difficulty.
    /// </summary>
    List<GeneralReward> PlayTrophyMatches(int goals, int opponentGoals)
    {
        var ladderRewards = new List<GeneralReward>();
        DailyTrophyState trophy = game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();
        string difficulty = game.tuning.dailytrophy.Matchmaking[trophy.dailyTrophyType].Difficulty;
        for (int i = 0; i < trophy.tuningSnapshot.Table.NumGames; i++)
        {
            GameStateData opponent = new LocalMatchmaker(difficulty).GetMatches()[0];
            ladderRewards.AddRange(PlayMatch(GameType.DAILY_TROPHY, opponent, difficulty, goals, opponentGoals).LadderRewards);
        }
        return ladderRewards;
    }

    [Fact]
    public void TheDailyTrophyIsPlayedAndPaysByThePlaceReached()
    {
        StartNewTrophy(DailyTrophyType.Intro);
        DailyTrophyState trophy = game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();
        Assert.Equal(game.tuning.dailytrophy.Setup.TableSize - 1, trophy.teams.Count);

        // Winning every match tops the table; the last match also pays the completion reward.
        List<GeneralReward> ladderRewards = PlayTrophyMatches(3, 0);
        Assert.Equal(trophy.tuningSnapshot.CompletionReward, ladderRewards.Single().Id);
        Assert.False(trophy.IsComplete());
        Assert.True(ServerAccepts(game));

        using (new ServerTime.FreezeGun(new DateTime(trophy.StartTimeTicks, DateTimeKind.Utc) + trophy.Duration + TimeSpan.FromMinutes(1)))
        {
            Assert.True(trophy.IsComplete());
            int standard = Balance(game, CurrencyType.Standard);
            var result = game.DoTransformWithResult<TransformApi.ClaimDailyTrophyRewardResult>(TransformApi.ClaimDailyTrophyReward);

            Assert.Equal(1, result.finalRank);
            LadderReward first = game.tuning.dailytrophy.Rewards[DailyTrophyType.Intro][trophy.tuningSnapshot.PlaceRewards[1]];
            GeneralReward reward = result.rewards.Single();
            Assert.Equal("1st Place", reward.Title);
            Assert.Equal(standard + first.Currency[CurrencyType.Standard], Balance(game, CurrencyType.Standard));
            Assert.Null(game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>());
            Assert.Equal(1, game.GetMyTeamData().dailyTrophyAlltime[DailyTrophyType.Intro].Wins);
            Assert.True(ServerAccepts(game));
        }
    }

    [Fact]
    public void ATrophyClaimedBeforeItsEndPaysNothingAndAPlaceWithoutARewardCountsALoss()
    {
        StartNewTrophy(DailyTrophyType.Pro);
        PlayTrophyMatches(0, 3);
        DailyTrophyState trophy = game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();

        var early = game.DoTransformWithResult<TransformApi.ClaimDailyTrophyRewardResult>(TransformApi.ClaimDailyTrophyReward);
        Assert.Equal(0, early.finalRank);
        Assert.Empty(early.rewards);
        Assert.Same(trophy, game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>());

        using (new ServerTime.FreezeGun(new DateTime(trophy.StartTimeTicks, DateTimeKind.Utc) + trophy.Duration + TimeSpan.FromMinutes(1)))
        {
            int standard = Balance(game, CurrencyType.Standard), premium = Balance(game, CurrencyType.Premium);
            var result = game.DoTransformWithResult<TransformApi.ClaimDailyTrophyRewardResult>(TransformApi.ClaimDailyTrophyReward);

            // Three losses leave the team below the rewarded places.
            Assert.False(trophy.tuningSnapshot.PlaceRewards.ContainsKey(result.finalRank));
            Assert.Empty(result.rewards);
            Assert.Equal(standard, Balance(game, CurrencyType.Standard));
            Assert.Equal(premium, Balance(game, CurrencyType.Premium));
            Assert.Equal(1, game.GetMyTeamData().dailyTrophyAlltime[DailyTrophyType.Pro].Losses);
            Assert.Null(game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>());
        }
    }

    // ------------------------------------------------------------------ cup mode

    /// <summary>
    /// The cup's matches as UIScreen_Main plays them, each against the next opponent the view model
    /// gives.
    /// </summary>
    void PlayCup(ICupViewModel cups, string cupKey, int goals, int opponentGoals)
    {
        while (!cups.GetIsCupComplete(cupKey))
        {
            CupMatchInitParams next = cups.GetCurrentCupMatchInitParams(cupKey);
            Assert.True(next.GetIsValid());
            PlayMatch(GameType.CUP_MODE, next.OpponentData, next.OpponentDifficulty, goals, opponentGoals, next.OpponentTeamId);
        }
    }

    [Fact]
    public void ACupIsPlayedItsFirstWinPaysOnceAndARestartIsChargedOrRefused()
    {
        // The server replays the cup's draws in a process of its own, as the README starts it.
        server.Dispose();
        serverProcess = StartServerProcess(port);
        game = BootNewTeam(port);
        ICupViewModel cups = InterfaceInjector.GetInterface<ICupViewModel>();
        CupModeTuningData.CupData bronze = game.tuning.cupmode.Cups["BronzeCup"];
        Assert.Equal(CupLockState.Locked, cups.GetCupData("SilverCup").LockState);

        Assert.True(cups.StartCup("BronzeCup"));
        Assert.Equal("BronzeCup", cups.GetCurrentCupKey());
        Assert.Equal(bronze.TableTeamCount - 1, cups.GetCupMatchesLeftCount("BronzeCup"));
        PlayCup(cups, "BronzeCup", 2, 0);
        Assert.Equal(0, cups.GetCurrentCupStandings("BronzeCup").UserIndex);
        Assert.True(ServerAccepts(game));

        int standard = Balance(game, CurrencyType.Standard), premium = Balance(game, CurrencyType.Premium);
        IList<GeneralReward> rewards = cups.GetCupRewards("BronzeCup");
        Assert.Equal(bronze.Rewards.Length, rewards.Count);
        Assert.Equal(standard + bronze.Rewards[0].Currency[CurrencyType.Standard], Balance(game, CurrencyType.Standard));
        Assert.Equal(premium + bronze.Rewards[1].Currency[CurrencyType.Premium], Balance(game, CurrencyType.Premium));
        Assert.True(cups.EndCup("BronzeCup"));
        Assert.Equal(string.Empty, cups.GetCurrentCupKey());
        Assert.True(ServerAccepts(game));
        Assert.Equal(CupLockState.NewlyUnlocked, cups.GetCupData("SilverCup").LockState);

        // Won again, the cup pays nothing.
        Assert.True(cups.StartCup("BronzeCup"));
        PlayCup(cups, "BronzeCup", 2, 0);
        premium = Balance(game, CurrencyType.Premium);
        Assert.Empty(cups.GetCupRewards("BronzeCup"));
        Assert.Equal(premium, Balance(game, CurrencyType.Premium));
        Assert.True(cups.EndCup("BronzeCup"));

        // A restart of a running cup costs its price and clears the cup; without the funds it is refused.
        int cost = cups.GetRestartCost().currencyCost[CurrencyType.Premium];
        Assert.True(cups.StartCup("SilverCup"));
        while (Balance(game, CurrencyType.Premium) >= cost)
        {
            premium = Balance(game, CurrencyType.Premium);
            Assert.True(cups.RestartCup("SilverCup"));
            Assert.Equal(premium - cost, Balance(game, CurrencyType.Premium));
            Assert.Equal(string.Empty, cups.GetCurrentCupKey());
            Assert.True(cups.StartCup("SilverCup"));
        }
        premium = Balance(game, CurrencyType.Premium);
        Assert.False(cups.RestartCup("SilverCup"));
        Assert.Equal(premium, Balance(game, CurrencyType.Premium));
        Assert.Equal("SilverCup", cups.GetCurrentCupKey());
        Assert.True(ServerAccepts(game));

        // A restart refused for its price costs no energy either.
        game.GetGameStateProxy(TeamType.User).GetDocument<CupModeState>().Snapshot.RestartCost.energyCost = 1;
        int energy = Energy(game);
        Assert.True(energy >= 1);
        Assert.False(cups.RestartCup("SilverCup"));
        Assert.Equal(energy, Energy(game));
    }

    [Fact]
    public void ALostCupPaysNothingAndKeepsTheNextCupLockedUntilAWin()
    {
        ICupViewModel cups = InterfaceInjector.GetInterface<ICupViewModel>();
        Assert.True(cups.StartCup("BronzeCup"));
        // A cup that is not finished pays nothing, and no other cup starts while it runs.
        Assert.Empty(cups.GetCupRewards("BronzeCup"));
        Assert.False(cups.StartCup("SilverCup"));
        Assert.Equal(CupState.Unavailable, cups.GetCupData("SilverCup").State);

        PlayCup(cups, "BronzeCup", 0, 2);
        Assert.Equal(game.tuning.cupmode.Cups["BronzeCup"].TableTeamCount - 1, cups.GetCurrentCupStandings("BronzeCup").UserIndex);
        int premium = Balance(game, CurrencyType.Premium);
        Assert.Empty(cups.GetCupRewards("BronzeCup"));
        Assert.Equal(premium, Balance(game, CurrencyType.Premium));
        Assert.True(cups.EndCup("BronzeCup"));
        Assert.False(cups.EndCup("BronzeCup"));
        Assert.Equal(CupLockState.Locked, cups.GetCupData("SilverCup").LockState);
        Assert.Equal(CupWonState.None, cups.GetCupData("BronzeCup").WonState);

        // The first win after a loss still pays.
        Assert.True(cups.StartCup("BronzeCup"));
        PlayCup(cups, "BronzeCup", 2, 0);
        Assert.Equal(game.tuning.cupmode.Cups["BronzeCup"].Rewards.Length, cups.GetCupRewards("BronzeCup").Count);
        Assert.Equal(CupWonState.NewlyWon, cups.GetCupData("BronzeCup").WonState);
    }

    // ------------------------------------------------------------------ tournament

    static ITournament Weekly()
    {
        return TournamentManager.Instance().Tournaments.Single(t => t.Id == "Weekly");
    }

    [Fact]
    public void ATournamentIsEnteredRankedByTheServerAndPaysThePlacementReward()
    {
        ITournament weekly = Weekly();
        Assert.Equal(TournamentCompletionState.NotStarted_Available, weekly.State);
        Assert.True(weekly.Start());
        weekly = Weekly();
        Assert.Equal(TournamentCompletionState.InProgress, weekly.State);
        TournamentState entered = game.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>()["Weekly"];

        // UIScreen_TournamentRewardsList: a tier's rewards show each currency under its own name.
        ITournamentRewards tier = weekly.GetRewardTierRewards(false).Single(t => t.RewardTierKey == "1");
        Assert.Equal(entered.TournamentSnapshotData.PlaceRewards["1"].Currency[CurrencyType.Standard], Enumerable.Range(0, tier.Count).Sum(tier.GetStandardCurrency));
        Assert.Equal(entered.TournamentSnapshotData.PlaceRewards["1"].Currency[CurrencyType.Premium], Enumerable.Range(0, tier.Count).Sum(tier.GetPremiumCurrency));

        // The entry goes to the server with the game's next send; the server then ranks the team.
        Assert.True(ServerAccepts(game));
        bool loaded = false;
        weekly.UpdateLeaderboard(() => loaded = true, true);
        Assert.True(RunFramesUntil(() => loaded));
        Assert.Equal(1, weekly.Place);
        Assert.Equal(game.GetLocalTeamId(), weekly.Leaderboard.NearMeRows[weekly.Leaderboard.MyIndexInNearMe].TeamId);

        // Once the tournament and its finalization time are over, it is finished and pays its place.
        using (new ServerTime.FreezeGun(entered.FinalizeSpanTicks.DateTime.AddMinutes(1)))
        {
            weekly.Refresh();
            Assert.Equal(TournamentCompletionState.Finished, weekly.State);
            int standard = Balance(game, CurrencyType.Standard), premium = Balance(game, CurrencyType.Premium);
            GeneralReward reward = null;
            int completeError = -1;
            weekly.Complete((error, tierReward) => { completeError = error; reward = tierReward; });
            Assert.True(RunFramesUntil(() => completeError >= 0));

            Assert.Equal(0, completeError);
            LadderReward first = entered.TournamentSnapshotData.PlaceRewards["1"];
            Assert.Equal(first.Currency, reward.Currency);
            Assert.Equal(standard + first.Currency[CurrencyType.Standard], Balance(game, CurrencyType.Standard));
            Assert.Equal(premium + first.Currency[CurrencyType.Premium], Balance(game, CurrencyType.Premium));
            Assert.False(game.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>().ContainsKey("Weekly"));

            // The server accepts the finalization too.
            Assert.True(ServerAccepts(game));
        }
    }

    [Fact]
    public void TheServerRanksATournamentsTeamsByPointsAndASecondPlacePaysItsTier()
    {
        // A first team enters and wins a tournament match.
        Assert.True(Weekly().Start());
        TransformApi.WriteMatchResultsOutParams won = PlayMatch(GameType.TOURNAMENT, new LocalMatchmaker("Random").GetMatches()[0], "Random", 1, 0, tournamentId: "Weekly");
        Assert.Equal(game.tuning.tournament.PointMapDict["Results"].Map["Win"], won.TournamentPoints);
        Assert.True(ServerAccepts(game));
        string firstTeam = game.GetLocalTeamId();

        // A second install on the same server enters without playing.
        game = BootNewTeam(port);
        ITournament weekly = Weekly();
        Assert.True(weekly.Start());
        TournamentState entered = game.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>()["Weekly"];
        Assert.True(ServerAccepts(game));
        bool loaded = false;
        weekly.UpdateLeaderboard(() => loaded = true, true);
        Assert.True(RunFramesUntil(() => loaded));
        Assert.Equal(2, weekly.Place);
        Assert.Equal(new[] { firstTeam, game.GetLocalTeamId() }, weekly.Leaderboard.TopRows.Select(row => row.TeamId));

        using (new ServerTime.FreezeGun(entered.FinalizeSpanTicks.DateTime.AddMinutes(1)))
        {
            weekly.Refresh();
            GeneralReward reward = null;
            int completeError = -1;
            weekly.Complete((error, tierReward) => { completeError = error; reward = tierReward; });
            Assert.True(RunFramesUntil(() => completeError >= 0));
            Assert.Equal(0, completeError);
            Assert.Equal(entered.TournamentSnapshotData.PlaceRewards["2-10"].Currency, reward.Currency);
        }
    }
}
