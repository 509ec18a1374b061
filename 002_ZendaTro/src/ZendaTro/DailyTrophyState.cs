/*
 * Persists one daily trophy run: its saved random state, start time, length, tuning snapshot, AI
 * teams and the user's own record. DailyTrophySim replays the AI side from this state.
 * UpdateDailyTrophy adds a finished user match to userRecord, reruns the simulation, and grants
 * the completion reward once the user's games reach the tuned count.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyTrophyState : Document
    {
        [JsonProperty]
        public JObject randomState { get; private set; }

        [JsonProperty]
        public DailyTrophyType dailyTrophyType;

        [JsonProperty]
        public SportsTimeTicks StartTimeTicks;

        [JsonProperty]
        public TimeSpan Duration;

        [JsonProperty]
        public SeasonRecord userRecord;

        [JsonProperty]
        public List<DailyTrophyTeam> teams;

        [JsonProperty]
        public DailyTrophyTuningData.SnapshotData tuningSnapshot;

        /// <summary>
        /// Used by deserialization; it leaves randomState and userRecord for the JSON to fill.
        /// </summary>
        public DailyTrophyState()
        {
        }

        public DailyTrophyState(JObject randomState)
        {
            this.randomState = randomState;
            userRecord = new SeasonRecord();
        }

        public bool IsComplete()
        {
            long currentTicks = ServerTime.UtcNowTicks;
            long elapsed = currentTicks - (long)StartTimeTicks;
            // Complete once the elapsed ticks reach Duration. With a 1-hour Duration, exactly 60
            // minutes after StartTimeTicks already counts as complete.
            return elapsed >= Duration.Ticks;
        }

        internal void UpdateDailyTrophy(TransformApi.WriteMatchResultsParams inParams, ref TransformApi.WriteMatchResultsOutParams outParams, GameStateData gameState, ApiParams apiParams)
        {
            userRecord[inParams.matchResult]++;
            userRecord.GoalsScored += inParams.goals;
            userRecord.GoalsConceded += inParams.opponentGoals;

            GameStateProxy proxy = new GameStateProxy(gameState, null);
            SimUtil.SimState simState = DailyTrophySim.UpdateDailyTrophy(proxy);

            // The equality check means the reward is granted only on the match that brings
            // GamesPlayed to NumGames, not on any later match.
            if (simState.userEntry.record.GamesPlayed == tuningSnapshot.Table.NumGames)
            {
                string rewardKey = tuningSnapshot.CompletionReward;
                Console.WriteLine("User Team received: " + rewardKey);

                LadderReward ladderReward;
                // A reward key that is missing from the tuning table for this trophy type grants
                // nothing and adds no reward to outParams.
                if (apiParams.tuning.dailytrophy.Rewards[dailyTrophyType].TryGetValue(rewardKey, out ladderReward))
                {
                    GeneralReward reward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, ladderReward);
                    reward.Title = "Completion Reward";
                    reward.Id = rewardKey;
                    outParams.LadderRewards.Add(reward);
                }
            }
        }
    }
}
