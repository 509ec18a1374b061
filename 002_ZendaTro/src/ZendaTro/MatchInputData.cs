/*
 * Describes the input for creating a match: start time, energy used, game type, teams keyed by
 * team type, difficulty, tournament and reward class. It also checks whether a requested start
 * time is still allowed.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    /// <summary>
    /// DO NOT CHANGE: Input for POST matches
    /// </summary>
    public class MatchInputData : Document
    {
        public SportsTimeTicks startTicks;

        public struct Team
        {
            public string id;
            public string name;
            public SeasonRecord record;
            public string cupModeId;
        }
        public int energyUsed = 1;
        public GameType gameType;

        public TeamTypesDict<Team> teams = new TeamTypesDict<Team>();

        public string Difficulty;
        public string TournamentID;

        public RewardGeneratorTuningData.RewardClass rewardClass =
                RewardGeneratorTuningData.RewardClass.BaseReward;

        public struct ValidateStartTimeResult
        {
            public bool error;
            public string errorMessage;
        }


        /// <summary>
        /// Only tournament games are checked. delta is the start time minus the tournament
        /// instance's end time, and an error is set when delta exceeds the grace period. Example: a
        /// grace of 30 s gives 30000 ms, and a start 45 s after the end gives 45000 ms, so error is
        /// true. Any start before the end gives a negative delta and passes. Other game types
        /// return error false and a null errorMessage.
        /// </summary>
        public static ValidateStartTimeResult ValidateStartTime(TransformApi.CreateMatchInputParams inParams, TournamentStates tournamentStates, TournamentTuningData tournament)
        {
            var retVal = new ValidateStartTimeResult();

            switch (inParams.gameType)
            {
                case GameType.TOURNAMENT:
                    {
                        var tournament_state = tournamentStates[inParams.tournamentId];
                        var now = inParams.StartTime.DateTime;
                        var stop = tournament_state.TournamentInstanceData.EndTime;
                        var delta = now - stop;
                        var threshold_ms = tournament.ClientMatchStartGraceTimeSeconds * 1000.0;
                        if (delta.TotalMilliseconds > threshold_ms)
                        {
                            retVal.error = true;
                            retVal.errorMessage = $"UtcNow={now} EndTime={stop} delta={delta.TotalSeconds}s";
                        }
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
            return retVal;
        }

    }

}
