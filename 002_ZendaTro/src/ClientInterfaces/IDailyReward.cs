/*
 * Declares the daily reward calls a client uses: days rewarded and claimed, whether a claim is
 * allowed, end date, rewards, claiming.
 */
using System.Collections.Generic;

namespace ClientInterfaces
{
    public interface IDailyReward
    {
        int GetRewardedDays();

        ZendaTro.DailyRewardClaimResult CanClaimDailyReward();

        ZendaTro.SportsTimeTicks GetEndDate();

        void GetClaimedDays(out List<int> claimedDays);

        void GetRewardList(out List<ZendaTro.DailyRewardTuningData.Reward> rewards);

        bool ClaimRewardForCurrentDay(out ZendaTro.GeneralReward rewards);
    }
}
