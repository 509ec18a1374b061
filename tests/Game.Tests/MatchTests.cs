/*
 * Boots a team, either locally with NewTeam or on a SkyServer at a free port with BootNewTeam,
 * then runs matches through three helpers. CreateMatchInput sets up the teams, runs the
 * CreateMatchInput transform and counts the game. PlayMatch simulates the moments and hands the
 * score to the match exit. WriteResult writes a chosen score directly. A result can only be
 * written while a match input exists, and writing clears that input, so every PlayMatch or
 * WriteResult follows its own CreateMatchInput. Server tests end by sending the accumulated
 * transaction and running frames until the server answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using dortelor.tech;
using UnityEngine;
using Xunit;
using ZendaTro;

// The match: quick match opponents from the local and the server matchmaker, the match
// input with its energy cost, the match's moments as the card select screen's simulation plays
// them, the result with its stats and rewards, and its transaction checked by the server stand-in;
// each through the classes the screens call, on a game booted against the server stand-in.
public class MatchTests : TestGame
{
    /// <summary>
    /// Used both as the opponent difficulty and as the reward class name: the input's rewardClass
    /// for "Random" is RewardClass.Random.
    /// </summary>
    const string Difficulty = "Random";

    /// <summary>
    /// What UIScreen_PreMatchFlow.OnSetup does with the chosen opponent: the match teams, then the
    /// CreateMatchInput transform (false when refused) and, when it is made, the games count.
    /// </summary>
    static bool CreateMatchInput(GameStateManager game, GameStateData opponent, string difficulty = Difficulty)
    {
        // The existing Instance is reused, so repeated calls in one test share one behaviour; a
        // new object hosts it only when none exists yet.
        MatchFlowBehaviour behaviour = MatchFlowBehaviour.Instance ?? new GameObject("MatchFlow").AddComponent<MatchFlowBehaviour>();
        // The team proxies read next come from this setup, so it must run before GetTeam.
        behaviour.SetupMatchTeams(opponent);
        GameStateProxy player = behaviour.GetTeam(TeamType.User);
        GameStateProxy opponentProxy = behaviour.GetTeam(TeamType.Opponent);
        var createInputParams = new TransformApi.CreateMatchInputParams();
        createInputParams.gameType = GameType.QUICK_MATCH;
        createInputParams.matchID = string.Empty;
        createInputParams.teams = new TeamTypesDict<MatchInputData.Team>();
        createInputParams.teams[TeamType.User] = new MatchInputData.Team { id = player.id, name = player.userTeam.name, record = player.userTeam.record };
        createInputParams.teams[TeamType.Opponent] = new MatchInputData.Team { id = opponentProxy.id, name = opponentProxy.userTeam.name, record = opponentProxy.userTeam.record, cupModeId = string.Empty };
        createInputParams.difficulty = difficulty;
        createInputParams.tournamentId = string.Empty;
        createInputParams.StartTime = new SportsTimeTicks(ServerTime.UtcNow);
        // Clearing the cache first means no result cached for an earlier match can be written for
        // this one.
        MatchResultsFileCache.Clear();
        bool made;
        try
        {
            // A refusal can come back as false or as an InvalidTransformationException; both count
            // as not made, and neither counts a game.
            made = game.DoTransformWithResult<bool, TransformApi.CreateMatchInputParams>(TransformApi.CreateMatchInput, createInputParams);
        }
        catch (InvalidTransformationException)
        {
            made = false;
        }
        if (made)
        {
            game.DoTransform(TransformApi.IncrementGamesCount);
        }
        return made;
    }

    /// <summary>
    /// The match as UIScreen_MatchFlowCardSelect's simulation (SkipInteractivity) plays it: each
    /// regulation moment and its players and skills drawn with MatchFlowUtil, won on the skill totals
    /// (ties go to the user, only attacking moments score), then overtime moments while level. The
    /// result goes to the match exit (MatchFlowUIBehaviour.MatchExitHelper), which writes it.
    /// </summary>
    static void PlayMatch(out int playerScore, out int opponentScore)
    {
        MatchFlowData matchFlow = MatchFlowBehaviour.GetMatchFlowData();
        // Every moment, player, time and skill draw below comes from this one generator, in order,
        // so changing the order of calls changes what is drawn.
        hhRandom random = new hhRandom(5);
        List<PlayerData> players = MatchFlowUtil.CreateMatchFlowRoster(MatchFlowBehaviour.Instance.GetTeam(TeamType.User));
        List<PlayerData> opponents = MatchFlowUtil.CreateMatchFlowRoster(MatchFlowBehaviour.Instance.GetTeam(TeamType.Opponent));
        playerScore = 0;
        opponentScore = 0;
        // Moments from RegulationMomentCount up to TotalMomentCount are overtime, played only
        // while the score is level. For example, at 3-2 the loop stops at the first overtime
        // index.
        for (int i = 0; i < matchFlow.TotalMomentCount; i++)
        {
            bool regulation = i < matchFlow.RegulationMomentCount;
            if (!regulation && playerScore != opponentScore)
            {
                break;
            }
            MatchFlowData.Moment moment;
            do
            {
                moment = MatchFlowUtil.GetNextMoment(random);
            }
            while (!regulation && MatchFlowData.GetIsDefensiveMoment(moment));
            MatchFlowData.MomentRule rule = matchFlow.MomentRules[moment];
            PlayerData player = MatchFlowUtil.SelectPlayers(players, rule.ValidPlayerRoles, rule.PlayerCount)[0];
            PlayerData opponent = MatchFlowUtil.SelectPlayers(opponents, rule.ValidOpponentRoles, rule.PlayerCount)[0];
            // Only the first selected player of each side is used, and both are removed so a later
            // moment picks other players.
            players.Remove(player);
            opponents.Remove(opponent);
            if (regulation)
            {
                // The regulation moment's time, taken from its 1-based index, must lie between 0
                // and 5400.
                Assert.InRange(MatchFlowUtil.GetMomentTime(i + 1, random), 0, 5400);
            }
            int playerSkills, opponentSkills;
            // Only the user's skill count is used: both sides are compared on the same distinct
            // skills.
            MatchFlowUtil.GetSkillSelectCount(random, Difficulty, out playerSkills, out opponentSkills);
            List<SkillTypes> skills = MatchFlowUtil.GetSkills(random, playerSkills);
            Assert.Equal(playerSkills, skills.Distinct().Count());
            double playerTotal = skills.Sum(skill => (int)player.ro_skills[skill]);
            double opponentTotal = skills.Sum(skill => (int)opponent.ro_skills[skill]);
            // Only offensive moments change the score, and a tie goes to the user. For example,
            // skill totals of 130 and 130 give the user the goal.
            if (MatchFlowData.GetIsOffensiveMoment(moment))
            {
                if (playerTotal >= opponentTotal)
                {
                    playerScore++;
                }
                else
                {
                    opponentScore++;
                }
            }
        }
        // The match exit writes the result, which is why the input is gone and the record is
        // updated afterwards.
        MatchFlowUIBehaviour.MatchExitHelper(playerScore, opponentScore);
    }

    /// <summary>
    /// What MatchFlowUIBehaviour.MatchExitHelper writes for a final score.
    /// </summary>
    static TransformApi.WriteMatchResultsOutParams WriteResult(GameStateManager game, int goals, int opponentGoals, MatchResult result)
    {
        // The opponent record is read from the current MatchInputData. Without a match input this
        // call throws, which the win-and-loss test expects.
        var writeParams = new TransformApi.WriteMatchResultsParams
        {
            matchResult = result,
            opponentRecord = game.GetGameStateProxy(TeamType.User).GetDocument<MatchInputData>().teams[TeamType.Opponent].record,
            goals = goals,
            opponentGoals = opponentGoals
        };
        // The result is saved to the cache before it is written. Write returns the out params that
        // hold the rewards.
        MatchResultsFileCache.Save(writeParams);
        return MatchResultsFileCache.Write(writeParams);
    }

    [Fact]
    public void AQuickMatchAgainstALocalOpponentIsChargedPlayedAndRecordedAndTheServerAcceptsIt()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            GameStateManager game = BootNewTeam(port);
            int energy = Energy(game);

            // UIScreen_Main / UIScreen_SelectOpponentQuickMatch: the local matchmaker's opponent.
            IMatchmaker matchmaker = new LocalMatchmaker(Difficulty);
            // The local matchmaker completes without any frames and offers exactly one five-player
            // opponent that is not the user's team.
            Assert.True(matchmaker.IsComplete());
            GameStateData opponent = Assert.Single(matchmaker.GetMatches());
            Assert.Equal(5, opponent.GetDocument<TeamData>().lineup.players.Count);
            Assert.NotEqual(game.GetLocalTeamId(), opponent._id);

            // The first match is free, the next costs the quick match's energy.
            Assert.True(CreateMatchInput(game, opponent));
            // The first match charges no energy.
            Assert.Equal(energy, Energy(game));
            int playerScore, opponentScore;
            PlayMatch(out playerScore, out opponentScore);

            Assert.True(CreateMatchInput(game, new LocalMatchmaker(Difficulty).GetMatches()[0]));
            // The second match charges the quick match's energyCost.
            Assert.Equal(energy - game.tuning.quickmatch.MatchInfo.energyCost, Energy(game));
            MatchInputData input = game.GetGameStateProxy(TeamType.User).GetDocument<MatchInputData>();
            Assert.Equal(GameType.QUICK_MATCH, input.gameType);
            Assert.Equal(RewardGeneratorTuningData.RewardClass.Random, input.rewardClass);
            // The goal total is read before the second match, so the later check covers only that
            // match's goals.
            int goals = game.GetMyTeamData().record.GoalsScored;
            PlayMatch(out playerScore, out opponentScore);

            GameStateProxy user = game.GetGameStateProxy(TeamType.User);
            Assert.Equal(2, user.userTeam.record.GamesPlayed);
            Assert.Equal(goals + playerScore, user.userTeam.record.GoalsScored);
            Assert.Null(user.GetDocument<MatchInputData>());
            // The expected result is derived from the score. For example, 2-2 gives Draw.
            MatchResult result = playerScore > opponentScore ? MatchResult.Win : playerScore < opponentScore ? MatchResult.Loss : MatchResult.Draw;
            Assert.Equal(result, user.GetDocument<MatchResultData>().matchResult);
            // The games-played stat is keyed by the path Record, QUICK_MATCH and the difficulty,
            // and counts both matches.
            Assert.Equal(2, user.GetDocument<AchievementStatTracker>().GetValue(AchievementStat.GP, "Record", "QUICK_MATCH", Difficulty));

            // The transaction (the new team's and both matches') is checked by the server.
            bool? valid = null;
            // The callback only sets valid; RunFramesUntil runs frames until the server's answer
            // arrives.
            game.SendCurrentTransactionToServer("Test", (error, accepted, transactionID) => valid = accepted);
            Assert.True(RunFramesUntil(() => valid != null));
            Assert.True(valid);
        }
    }

    [Fact]
    public void EachOpponentDifficultyOfTheTuningPlaysAQuickMatchWhoseResultTheServerAccepts()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            GameStateManager game = BootNewTeam(port);
            // UIScreen_SelectOpponentQuickMatch.OnSetup: an opponent for each button's difficulty.
            List<string> difficulties = game.tuning.opponentdifficulty.Difficulty.Keys.ToList();
            // One opponent per difficulty, in the same order as the keys, so index i pairs each
            // opponent with its difficulty.
            IList<GameStateData> opponents = MatchFlowBehaviour.FindOpponents(difficulties);
            for (int i = 0; i < difficulties.Count; i++)
            {
                Assert.True(CreateMatchInput(game, opponents[i], difficulties[i]));
                Assert.Equal(difficulties[i], game.GetGameStateProxy(TeamType.User).GetDocument<MatchInputData>().rewardClass.ToString());
                // A win is written for each match so that the next CreateMatchInput starts without
                // a pending input.
                WriteResult(game, 1, 0, MatchResult.Win);
            }
            Assert.True(ServerAccepts(game));
        }
    }

    [Fact]
    public void TheServerMatchmakerFindsAnotherTeamTheServerHolds()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            // A team booted first gives the server a second team to offer.
            string otherTeam = BootNewTeam(port).GetLocalTeamId();
            GameStateManager game = BootNewTeam(port);
            Assert.NotEqual(otherTeam, game.GetLocalTeamId());

            // UIScreen_Main's tournament match and the find opponents overlay ask the server.
            IMatchmaker matchmaker = ServerMatchmaker.Start(game.GetLocalTeamId(), 1, GameType.QUICK_MATCH, null);
            Assert.Equal(1, matchmaker.GetNumOpponents());
            // The server matchmaker completes only over frames, unlike the local one.
            Assert.True(RunFramesUntil(matchmaker.IsComplete));
            GameStateData opponent = Assert.Single(matchmaker.GetMatches());
            Assert.Equal(otherTeam, opponent._id);
            // Every lineup id must resolve to player data on the opponent.
            Assert.All(opponent.GetDocument<TeamData>().lineup.players, id => Assert.NotNull(opponent.GetTransformPlayerData(null, id)));

            List<GameStateData> random = null, byRating = null;
            CoroutineManager.StartCoroutine(SkyApiSports.FindRandomTeams(3, (error, teams) => random = teams));
            int rating = (int)game.GetMyTeamData().CalculateTeamRating(game.GetGameStateProxy(TeamType.User).players[game.GetMyTeamData().lineup.players]);
            CoroutineManager.StartCoroutine(SkyApiSports.FindRandomTeamByRating(rating, 1000, 3, (error, teams) => byRating = teams));
            Assert.True(RunFramesUntil(() => random != null && byRating != null));
            // The server holds only the two booted teams, and neither search returns the user's
            // own team.
            Assert.Equal(otherTeam, Assert.Single(random)._id);
            Assert.Equal(otherTeam, Assert.Single(byRating)._id);
        }
    }

    [Fact]
    public void WithTooLittleEnergyTheMatchIsRefusedAndNothingIsCharged()
    {
        GameStateManager game = NewTeam();
        GameStateData opponent = new LocalMatchmaker(Difficulty).GetMatches()[0];
        // The free first match is played and written first, so the loop below measures only
        // charged matches.
        Assert.True(CreateMatchInput(game, opponent));
        WriteResult(game, 1, 0, MatchResult.Win);

        // UIScreen_SelectOpponentQuickMatch checks the energy before the pre-match screen; each
        // match takes one, until none is left.
        int cost = game.tuning.quickmatch.MatchInfo.energyCost;
        int matches = 0;
        // The loop's matches are never written, so a new input is created over an unfinished one
        // each time.
        while (EnergyData.CheckSufficientEnergy(game.GetGameStateProxy(TeamType.User), EnergyType.GameEnergy, cost))
        {
            Assert.True(CreateMatchInput(game, opponent));
            matches++;
        }
        // The matches played equal the maximum energy divided by the cost. The next assertion, 0
        // energy left, holds only when the cost divides the maximum evenly.
        Assert.Equal(game.GetGameStateProxy(TeamType.User).user.GetEnergyByType(EnergyType.GameEnergy).GetEnergyMaxValue(game.tuning) / cost, matches);
        Assert.Equal(0, Energy(game));

        Assert.False(CreateMatchInput(game, opponent));
        Assert.Equal(0, Energy(game));
        // The first match plus the loop's matches; the refused attempt adds no game started.
        Assert.Equal(matches + 1, game.GetGameStateProxy(TeamType.User).user.gamesStarted);
    }

    [Fact]
    public void AMatchRefusedForEnergyStartsFromTheOpponentScreenAfterTheRefill()
    {
        int port = FreePort();
        using (SkyServer server = SkyServer.Start(port))
        {
            GameStateManager game = BootNewTeam(port);
            Assert.True(CreateMatchInput(game, new LocalMatchmaker(Difficulty).GetMatches()[0]));
            WriteResult(game, 1, 0, MatchResult.Win);
            // The debug transform empties the energy, so the first tap below meets the energy
            // check.
            game.DoTransform(TransformApi.__DebugClearEnergy);

            // The top menu's energy bar and the opponent screen with one opponent button.
            UIOverlay_TopMenu topMenu = BlankScreen<UIOverlay_TopMenu>(Scenes.TopMenu);
            topMenu.UI_EnergyBar = new GameObject("EnergyBar").AddComponent<EnergyBarPercentage>();
            topMenu.gameObject.SetActive(true);
            UIScreen_SelectOpponentQuickMatch select = BlankScreen<UIScreen_SelectOpponentQuickMatch>(Scenes.SelectOpponentQuickMatch);
            GameObject button = new GameObject("Opponent");
            button.transform.SetParent(select.transform);
            // The button's difficulty field is set directly, because the screen's opponent for
            // index 0 comes from this one button.
            SetField(button.AddComponent<SelectTeamButton>(), "difficulty", Difficulty);
            select.gameObject.SetActive(true);
            // The bare screens made above are bound before ShowScreen can find them.
            CoroutineManager.StartCoroutine(ScreenManager.Instance.BindLoadedScreens(null));
            ScreenManager.Instance.ShowScreen<UIScreen_SelectOpponentQuickMatch>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, screen => screen.Setup(new UIScreen_SelectOpponentQuickMatch.SetupParams()));
            Assert.True(RunFramesUntil(() => ScreenManager.Instance.CurrentScreen == Scenes.SelectOpponentQuickMatch && !ScreenManager.Instance.IsInTransition));

            // Without energy the tap shows the energy dialog, whose refill button refills for gold.
            select.BTN_MatchFlow_OnClick(0);
            Assert.True(RunFramesUntil(() => ModalDialogManager.Instance.IsDialogActive()));
            PressEnergyRefill();
            // Waits for both the refilled energy and the dialog's scene to close before the next
            // tap.
            Assert.True(RunFramesUntil(() => Energy(game) > 0 && !ModalDialogManager.Instance.GetDialog().GetSceneActiveState()));

            // The next tap starts the match.
            select.BTN_MatchFlow_OnClick(0);
            Assert.True(RunFramesUntil(() => ScreenManager.Instance.CurrentScreen == Scenes.PreMatchFlow));
            // The transaction now includes the gold refill and the new match input.
            Assert.True(ServerAccepts(game));
        }
    }

    [Fact]
    public void AWinAndALossRecordTheirStatsAndTheRewardsOfTheDifficultysRewardClass()
    {
        GameStateManager game = NewTeam();
        GameStateData opponent = new LocalMatchmaker(Difficulty).GetMatches()[0];
        // The quick match's rewards come from the Random class's generator, the same name as
        // Difficulty.
        RewardGeneratorData rewards = game.tuning.rewardgenerator.Generators[RewardGeneratorTuningData.RewardClass.Random];
        int standard = Balance(game, CurrencyType.Standard);
        int premium = Balance(game, CurrencyType.Premium);

        Assert.True(CreateMatchInput(game, opponent));
        TransformApi.WriteMatchResultsOutParams won = WriteResult(game, 2, 1, MatchResult.Win);

        TeamData team = game.GetMyTeamData();
        Assert.Equal(1, team.record.Wins);
        Assert.Equal(2, team.record.GoalsScored);
        Assert.Equal(1, team.record.GoalsConceded);
        AchievementStatTracker stats = game.GetGameStateProxy(TeamType.User).GetDocument<AchievementStatTracker>();
        string[] quickMatch = { "Record", "QUICK_MATCH", Difficulty };
        Assert.Equal(1, stats.GetValue(AchievementStat.W, quickMatch));
        Assert.Equal(2, stats.GetValue(AchievementStat.GF, quickMatch));
        Assert.Equal(1, stats.GetValue(AchievementStat.GA, quickMatch));
        // A win grants exactly one player card, and that card goes into the team's inventory.
        PlayerData card = Assert.Single(won.PostMatchRewards.PlayerCards);
        Assert.Contains(card._id, team.inventory.players);
        // Each currency grows by the first entry of its Win list.
        Assert.Equal(standard + (int)rewards.Win.Currency[CurrencyType.Standard][0], Balance(game, CurrencyType.Standard));
        Assert.Equal(premium + (int)rewards.Win.Currency[CurrencyType.Premium][0], Balance(game, CurrencyType.Premium));
        // A quick match yields no ladder rewards.
        Assert.Empty(won.LadderRewards);

        // Standard currency is read again so the loss is measured from after the win's reward.
        standard = Balance(game, CurrencyType.Standard);
        Assert.True(CreateMatchInput(game, opponent));
        TransformApi.WriteMatchResultsOutParams lost = WriteResult(game, 0, 3, MatchResult.Loss);

        Assert.Equal(1, team.record.Losses);
        Assert.Equal(1, stats.GetValue(AchievementStat.L, quickMatch));
        Assert.Empty(lost.PostMatchRewards.PlayerCards);
        Assert.Equal(standard + (int)rewards.Loss.Currency[CurrencyType.Standard][0], Balance(game, CurrencyType.Standard));

        // Without a match input there is no result to write.
        Assert.ThrowsAny<Exception>(() => WriteResult(game, 1, 0, MatchResult.Win));
    }

    [Fact]
    public void AMatchLeftUnfinishedIsWrittenAsTheLossSavedAtItsStart()
    {
        GameStateManager game = NewTeam();
        Assert.True(CreateMatchInput(game, new LocalMatchmaker(Difficulty).GetMatches()[0]));

        // ModalDialogManager.ShowMatchResultsWaiting writes what was last saved: the pre-match
        // screen saves a 0-1 loss before the match starts.
        MatchResultsFileCache.Write();

        TeamData team = game.GetMyTeamData();
        Assert.Equal(1, team.record.Losses);
        Assert.Equal(1, team.record.GoalsConceded);
        Assert.Equal(MatchResult.Loss, game.GetGameStateProxy(TeamType.User).GetDocument<MatchResultData>().matchResult);
    }

    [Fact]
    public void MomentsScoreByTheMatchFlowTuningAndALevelTotalGoesToOvertime()
    {
        GameStateManager game = NewTeam();
        MatchFlowData matchFlow = game.tuning.matchflow;
        var state = new MatchFlowBehaviour.MatchFlowState(matchFlow);

        // A scored attack counts for the user, a conceded save for the opponent, a missed pass
        // for neither.
        state.Score.Add(matchFlow.GetScore(MatchFlowData.Moment.Shoot, true));
        state.Score.Add(matchFlow.GetScore(MatchFlowData.Moment.Save, false));
        state.Score.Add(matchFlow.GetScore(MatchFlowData.Moment.Pass, false));
        int playerScore, opponentScore;
        state.GetScores(out playerScore, out opponentScore);
        Assert.Equal(1, playerScore);
        Assert.Equal(1, opponentScore);
        // GetTotalScore is not the sum of goals: at 1-1 it is 0, and a completed pass raises it to
        // 1.
        Assert.Equal(0, state.GetTotalScore());

        state.Score.Add(matchFlow.GetScore(MatchFlowData.Moment.Pass, true));
        Assert.Equal(1, state.GetTotalScore());
    }

    [Fact]
    public void AMiniGamesDifficultyComesFromThePlayersSkillLeadInTheInteractivityTuning()
    {
        NewTeam();
        // The interactivity tuning is reloaded after the team boots, before the difficulty lookups
        // below read it.
        Interactivity.Util.RefreshTuning();

        // A lead of 25 gives VERY_EASY, 5 EASY, 0 AVERAGE, -10 HARD and -30 VERY_HARD.
        Assert.Equal(DifficultyLevel.VERY_EASY, MatchFlowUtil.GetDifficultyLevel(25));
        Assert.Equal(DifficultyLevel.EASY, MatchFlowUtil.GetDifficultyLevel(5));
        Assert.Equal(DifficultyLevel.AVERAGE, MatchFlowUtil.GetDifficultyLevel(0));
        Assert.Equal(DifficultyLevel.HARD, MatchFlowUtil.GetDifficultyLevel(-10));
        Assert.Equal(DifficultyLevel.VERY_HARD, MatchFlowUtil.GetDifficultyLevel(-30));
        // A tutorial's override is kept.
        Assert.Equal(DifficultyLevel.EASY, MatchFlowUtil.GetDifficultyLevel(-30, DifficultyLevel.EASY));
        // The kicking games' swipe threshold is read from the same tuning.
        Assert.Equal(1f, Interactivity.Util.Tuning.KickingGames.MinSwipeSpeedCrossThreshold);
    }
}
