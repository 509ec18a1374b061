/*
 * Records which achievements a player has earned and claimed in one dictionary. A key with a
 * reward means earned but unclaimed, and a key with null means claimed. UpdateAchievements
 * compares tracker sums against tuning thresholds and adds newly earned entries.
 * ClaimPendingReward then nulls those entries out and applies their rewards.
 */
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json.Linq;
namespace ZendaTro
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class AchievementState : Document
    {
        [Newtonsoft.Json.JsonProperty]
        internal hhDictionary<string, AchievementReward> Achievements = new hhDictionary<string, AchievementReward>();
        public AchievementState()
        {
        }
        
        public bool HasAchieved(string rewardId)
        {
            return Achievements.ContainsKey(rewardId);
        }

        public bool HasClaimed(string rewardId)
        {
            return Achievements.ContainsKey(rewardId) && Achievements[rewardId] == null;
        }

        internal AchievementReward MarkRewardClaimed(string id)
        {
            // The entry is read before it is nulled, so the caller still gets the reward. A second
            // claim finds null and returns null, so nothing is granted twice.
            var val = Achievements.@get(id, (AchievementReward)null);
            if (HasAchieved(id))
                Achievements[id] = null;
            if (val != null && val.Reward != null)
                val.Reward.Id = id;
            return val;
        }


        internal List<string> UpdateAchievements(AchievementStatTracker ro_tracker, AchievementTuningData achievements)
        {
            var list = new List<string>();
            foreach (var key in achievements.Achievements.Keys)
            {
                if (!HasAchieved(key))
                {
                    var reward = achievements.Achievements[key];
                    var val = ro_tracker.GetValueSum(reward.Stat, reward.CategoryList);
                    // Example: a threshold of 10 in Data is met once the summed stat reaches 10.
                    if (val >=
                        reward.Data.Value<int>())
                    {
                        Achievements.Add(key, reward);
                        list.Add(key);
                        DebugConsole.Log(string.Format("ACHIEVEMENT AWARDED {0}", key));
                    }
                }
            }

            return list;
        }


        internal List<GeneralReward> ClaimPendingReward(ApiParams apiParams, GameStateData gs, 
            IEnumerable<string> rewardIds)
        {
            var delayedRewardApplicators = new List<GeneralReward>();
            foreach (var rewardId in rewardIds)
            {
                var achievement = MarkRewardClaimed(rewardId);
                if (achievement != null && achievement.Reward != null)
                {
                    delayedRewardApplicators.Add(achievement.Reward);
                }
            }

            // Every id is marked claimed before any reward is applied.
            foreach (var reward in delayedRewardApplicators)
            {
                GeneralReward.Apply(apiParams, gs, reward);
            }
            return delayedRewardApplicators;
        }


    }
}
