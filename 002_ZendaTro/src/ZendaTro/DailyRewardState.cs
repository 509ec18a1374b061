/*
 * Holds one player's daily reward schedule and claim history, and decides whether a claim can go
 * ahead now. Times are stored as SportsTimeTicks and compared with raw tick counts. GetRewardDay
 * turns the current time into a schedule index, and CheckDailyReward combines the claim window
 * with ClaimedDays to choose OK, ErrorRewardClaimed or ErrorRewardExpired.
 */
using Newtonsoft.Json;
using dortelor.tech;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyRewardState : Document
    {
        [JsonProperty]
        public SportsTimeTicks LastClaimTimeStamp;

        [JsonProperty]
        public SportsTimeTicks LastClaimPeriodStart;

        [JsonProperty]
        public SportsTimeTicks Frequency;

        [JsonProperty]
        public SportsTimeTicks ScheduleStartTime;

        [JsonProperty]
        public SportsTimeTicks ScheduleEndTime;

        [JsonProperty]
        public int ActualStartDay;

        [JsonProperty]
        public string RewardListKey;

        [JsonProperty]
        public DailyRewardTuningData.ScheduleType ScheduleType;

        [JsonProperty]
        public List<int> ClaimedDays = new List<int>();

        /// <summary>
        /// The number of days the reward reprent
        /// </summary>
        public int GetRewardDay(long currentTicks)
        {
            // Both instants are built as UTC from raw ticks, and Frequency's ticks set the span
            // length. The count that SportsTime.GetTimeSpansSince returns is then shifted so that
            // a count equal to ActualStartDay becomes day 0.
            int day = SportsTime.GetTimeSpansSince(new DateTime((long)ScheduleStartTime, DateTimeKind.Utc),
                new DateTime(currentTicks, DateTimeKind.Utc), new TimeSpan((long)Frequency));
            return day - ActualStartDay;
        }

        public bool IsCardActive(long currentTicks)
        {
            // A zero ScheduleStartTime means no schedule is set. Otherwise the card stays active
            // up to and including ScheduleEndTime.
            return ScheduleStartTime > 0 && ScheduleEndTime >= currentTicks;
        }

        public DailyRewardClaimResult CheckDailyReward(long currentTicks)
        {
            DailyRewardClaimResult result = DailyRewardClaimResult.OK;
            SportsTimeTicks currentTicksST = new SportsTimeTicks(currentTicks);
            // This is the earliest time the next claim may be made: one Frequency after the start
            // of the last claimed period. Example: a period starting at hour 0 with a 24-hour
            // Frequency gives hour 24, so a check at hour 20 returns ErrorRewardExpired.
            SportsTimeTicks LastClaimPeriodEndST = new SportsTimeTicks((long)LastClaimPeriodStart + (long)Frequency);
            // current time is before schedule end time and past the end of the last claimed period
            if (currentTicksST <= ScheduleEndTime && currentTicksST >= LastClaimPeriodEndST)
            {
                // Inside the window, a day already listed in ClaimedDays still blocks the claim.
                if (ClaimedDays.Contains(GetRewardDay(currentTicks)))
                {
                    result = DailyRewardClaimResult.ErrorRewardClaimed;
                }
            } 
            // not active due to already claimed, or has not reached anniversary - has expired
            else
            {
                result = DailyRewardClaimResult.ErrorRewardExpired;
            }

            return result;
        }
    }
}
