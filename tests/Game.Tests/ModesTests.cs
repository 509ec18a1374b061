using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ClientInterfaces;
using dalnevex.soccer;
using UnityEngine;
using Xunit;
using ZendaTro;

// The game modes (issue 9) through the view models and managers the screens call, on a game booted
// as stubs/Player starts it against the server stand-in: the daily reward, the daily trophy, cup
// mode and a tournament, then the rules they rest on.
public class ModesTests : IDisposable
{
    const int FrameLimit = 600;

    // A Monday at 21:00 UTC: the first hour of a day of the tuning's reward week, which starts on
    // Mondays at 20:00 UTC.
    static readonly DateTime Monday = new DateTime(2030, 6, 3, 21, 0, 0, DateTimeKind.Utc);

    readonly string dataFolder = Directory.CreateTempSubdirectory("modestests").FullName;
    readonly SkyServer server;
    readonly GameStateManager game;

    /// <summary>
    /// Boots a new install against a server stand-in of its own: the game with a new team.
    /// </summary>
    public ModesTests()
    {
        Unload();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = SkyServer.Start(port);

        Player.LoadBootScene(dataFolder);
        string buildConfig = Path.Combine(dataFolder, "StreamingAssets", "bbsoccer", "BuildConfig.json");
        Directory.CreateDirectory(Path.GetDirectoryName(buildConfig));
        File.WriteAllText(buildConfig, File.ReadAllText(Path.Combine(Application.dataPath, "StreamingAssets", "bbsoccer", "BuildConfig.json")).Replace("127.0.0.1:5080", "127.0.0.1:" + port));
        Application.streamingAssetsPath = Path.GetDirectoryName(Path.GetDirectoryName(buildConfig));
        Assert.True(Player.RunUntilBoot(FrameLimit));
        game = Manager<GameStateManager>.Instance;
    }

    public void Dispose()
    {
        Unload();
        Application.streamingAssetsPath = null;
        server.Dispose();
    }

    static void Unload()
    {
        foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(root);
        }
        SkyApiSports.OnError = null;
    }

    int Balance(CurrencyType type)
    {
        int amount;
        game.GetGameStateProxy(TeamType.User).user.currency.balance.TryGetValue(type, out amount);
        return amount;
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
            int standard = Balance(CurrencyType.Standard);

            GeneralReward reward;
            Assert.True(daily.ClaimRewardForCurrentDay(out reward));

            List<DailyRewardTuningData.Reward> rewards;
            daily.GetRewardList(out rewards);
            Assert.Equal(rewards[0].Rewards.Currency[CurrencyType.Standard], reward.Currency[CurrencyType.Standard]);
            Assert.Equal(standard + reward.Currency[CurrencyType.Standard], Balance(CurrencyType.Standard));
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
    }

    /// <summary>
    /// A match as the screens play it, won or lost by the given score: UIScreen_PreMatchFlow makes
    /// the match input with the chosen opponent, MatchFlowUIBehaviour.MatchExitHelper writes the
    /// result.
    /// </summary>
    TransformApi.WriteMatchResultsOutParams PlayMatch(GameType type, GameStateData opponent, string difficulty, int goals, int opponentGoals, string cupOpponentId = "")
    {
        GameStateProxy user = game.GetGameStateProxy(TeamType.User);
        var input = new TransformApi.CreateMatchInputParams();
        input.gameType = type;
        input.matchID = string.Empty;
        input.teams = new TeamTypesDict<MatchInputData.Team>();
        input.teams[TeamType.User] = new MatchInputData.Team { id = user.id, name = user.userTeam.name, record = user.userTeam.record };
        input.teams[TeamType.Opponent] = new MatchInputData.Team { id = opponent._id, name = opponent.team.name, record = opponent.team.record, cupModeId = cupOpponentId };
        input.difficulty = difficulty;
        input.tournamentId = string.Empty;
        input.StartTime = new SportsTimeTicks(ServerTime.UtcNow);
        MatchResultsFileCache.Clear();
        Assert.True(game.DoTransformWithResult<bool, TransformApi.CreateMatchInputParams>(TransformApi.CreateMatchInput, input));
        game.DoTransform(TransformApi.IncrementGamesCount);

        var result = new TransformApi.WriteMatchResultsParams
        {
            matchResult = goals > opponentGoals ? MatchResult.Win : goals < opponentGoals ? MatchResult.Loss : MatchResult.Draw,
            opponentRecord = opponent.team.record,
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

        using (new ServerTime.FreezeGun(new DateTime(trophy.StartTimeTicks, DateTimeKind.Utc) + trophy.Duration))
        {
            Assert.True(trophy.IsComplete());
            int standard = Balance(CurrencyType.Standard);
            var result = game.DoTransformWithResult<TransformApi.ClaimDailyTrophyRewardResult>(TransformApi.ClaimDailyTrophyReward);

            Assert.Equal(1, result.finalRank);
            LadderReward first = game.tuning.dailytrophy.Rewards[DailyTrophyType.Intro][trophy.tuningSnapshot.PlaceRewards[1]];
            GeneralReward reward = result.rewards.Single();
            Assert.Equal("1st Place", reward.Title);
            Assert.Equal(standard + first.Currency[CurrencyType.Standard], Balance(CurrencyType.Standard));
            Assert.Null(game.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>());
            Assert.Equal(1, game.GetMyTeamData().dailyTrophyAlltime[DailyTrophyType.Intro].Wins);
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
        ICupViewModel cups = InterfaceInjector.GetInterface<ICupViewModel>();
        CupModeTuningData.CupData bronze = game.tuning.cupmode.Cups["BronzeCup"];
        Assert.Equal(CupLockState.Locked, cups.GetCupData("SilverCup").LockState);

        Assert.True(cups.StartCup("BronzeCup"));
        Assert.Equal("BronzeCup", cups.GetCurrentCupKey());
        Assert.Equal(bronze.TableTeamCount - 1, cups.GetCupMatchesLeftCount("BronzeCup"));
        PlayCup(cups, "BronzeCup", 2, 0);
        Assert.Equal(0, cups.GetCurrentCupStandings("BronzeCup").UserIndex);

        int standard = Balance(CurrencyType.Standard), premium = Balance(CurrencyType.Premium);
        IList<GeneralReward> rewards = cups.GetCupRewards("BronzeCup");
        Assert.Equal(bronze.Rewards.Length, rewards.Count);
        Assert.Equal(standard + bronze.Rewards[0].Currency[CurrencyType.Standard], Balance(CurrencyType.Standard));
        Assert.Equal(premium + bronze.Rewards[1].Currency[CurrencyType.Premium], Balance(CurrencyType.Premium));
        Assert.True(cups.EndCup("BronzeCup"));
        Assert.Equal(string.Empty, cups.GetCurrentCupKey());
        Assert.Equal(CupLockState.NewlyUnlocked, cups.GetCupData("SilverCup").LockState);

        // Won again, the cup pays nothing.
        Assert.True(cups.StartCup("BronzeCup"));
        PlayCup(cups, "BronzeCup", 2, 0);
        premium = Balance(CurrencyType.Premium);
        Assert.Empty(cups.GetCupRewards("BronzeCup"));
        Assert.Equal(premium, Balance(CurrencyType.Premium));
        Assert.True(cups.EndCup("BronzeCup"));

        // A restart of a running cup costs its price and clears the cup; without the funds it is refused.
        int cost = cups.GetRestartCost().currencyCost[CurrencyType.Premium];
        Assert.True(cups.StartCup("SilverCup"));
        while (Balance(CurrencyType.Premium) >= cost)
        {
            premium = Balance(CurrencyType.Premium);
            Assert.True(cups.RestartCup("SilverCup"));
            Assert.Equal(premium - cost, Balance(CurrencyType.Premium));
            Assert.Equal(string.Empty, cups.GetCurrentCupKey());
            Assert.True(cups.StartCup("SilverCup"));
        }
        premium = Balance(CurrencyType.Premium);
        Assert.False(cups.RestartCup("SilverCup"));
        Assert.Equal(premium, Balance(CurrencyType.Premium));
        Assert.Equal("SilverCup", cups.GetCurrentCupKey());
    }

    // ------------------------------------------------------------------ tournament

    /// <summary>
    /// Runs frames until done() or the frame limit; returns done().
    /// </summary>
    static bool RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < FrameLimit && !done(); frame++)
        {
            System.Threading.Thread.Sleep(15);
            Application.RunFrame(0.015f);
        }
        return done();
    }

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

        // The entry goes to the server with the game's next send; the server then ranks the team.
        bool? accepted = null;
        game.SendCurrentTransactionToServer("Test", (error, valid, id) => accepted = error == 0 && valid);
        Assert.True(RunUntil(() => accepted.HasValue) && accepted.Value);
        bool loaded = false;
        weekly.UpdateLeaderboard(() => loaded = true, true);
        Assert.True(RunUntil(() => loaded));
        Assert.Equal(1, weekly.Place);
        Assert.Equal(game.GetLocalTeamId(), weekly.Leaderboard.NearMeRows[weekly.Leaderboard.MyIndexInNearMe].TeamId);

        // Once the tournament and its finalization time are over, it is finished and pays its place.
        using (new ServerTime.FreezeGun(entered.FinalizeSpanTicks.DateTime.AddMinutes(1)))
        {
            weekly.Refresh();
            Assert.Equal(TournamentCompletionState.Finished, weekly.State);
            int standard = Balance(CurrencyType.Standard), premium = Balance(CurrencyType.Premium);
            GeneralReward reward = null;
            int completeError = -1;
            weekly.Complete((error, tierReward) => { completeError = error; reward = tierReward; });
            Assert.True(RunUntil(() => completeError >= 0));

            Assert.Equal(0, completeError);
            LadderReward first = entered.TournamentSnapshotData.PlaceRewards["1"];
            Assert.Equal(first.Currency, reward.Currency);
            Assert.Equal(standard + first.Currency[CurrencyType.Standard], Balance(CurrencyType.Standard));
            Assert.Equal(premium + first.Currency[CurrencyType.Premium], Balance(CurrencyType.Premium));
            Assert.False(game.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>().ContainsKey("Weekly"));

            // The server accepts the finalization too.
            accepted = null;
            game.SendCurrentTransactionToServer("Test", (error, valid, id) => accepted = error == 0 && valid);
            Assert.True(RunUntil(() => accepted.HasValue) && accepted.Value);
        }
    }
}
