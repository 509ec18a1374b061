/*
 * Holds the daily reward tuning: a set of named schedules, one of which is active, and named lists
 * of rewards. With MemberSerialization.OptIn only members marked JsonProperty are read or written.
 * That includes the private ActiveSchedule and Schedules fields. The Schedule getter resolves the
 * active name against Schedules on each call.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyRewardTuningData
    {
        public DailyRewardTuningData()
        { }
        /// <summary>
        /// Builds a single-schedule setup: the given schedule is stored under the active name it is
        /// paired with, and the reward list under the key "Default".
        /// </summary>
        public DailyRewardTuningData(string activeSchedule, ScheduleData schedule, List<Reward> rewardList)
        {
            ActiveSchedule = activeSchedule;
            Schedules = new hhDictionary<string, ScheduleData>();
            Schedules.Add(activeSchedule, schedule);

            RewardLists = new hhDictionary<string, List<Reward>>();
            RewardLists.Add("Default", rewardList);
        }

        public enum ScheduleType
        {
            FixedDates,
            UserDates,
            Repeating,
            /// <summary>
            /// Count is 3, one past the last real schedule type, so it gives the number of types
            /// rather than naming one.
            /// </summary>
            Count
        }
        
        public class Reward
        {
            public GeneralReward Rewards;

            public Reward()
            { }

            public Reward(GeneralReward rewards)
            {
                Rewards = rewards;
            }
        }
        
        public class ScheduleData
        {
            [JsonProperty] 
            public ScheduleType Type;
            [JsonProperty]
            public DateTime StartTime;
            [JsonProperty]
            public TimeSpan Frequency;
            [JsonProperty]
            public string ActiveRewardList;
            [JsonProperty]
            public int Length;
        }
        
        public ScheduleData Schedule
        {
            get
            {
                return Schedules[ActiveSchedule];
            }
        }
        
        [JsonProperty]
        public bool Disabled;
        [JsonProperty]
        string ActiveSchedule;
        [JsonProperty]
        hhDictionary<string, ScheduleData> Schedules;
        [JsonProperty]
        public hhDictionary<string, List<Reward>> RewardLists;
    }
}
