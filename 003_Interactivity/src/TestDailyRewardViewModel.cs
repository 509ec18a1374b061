using System;
using System.Collections.Generic;
using ClientInterfaces;
using ZendaTro;

/// <summary>
/// Sample daily reward calendar for screens without game state: 15 days of rising premium
/// currency (day n gives 10 * n), the first three claimed, today's claimable, ending in a week.
/// Claiming marks the next day claimed.
/// </summary>
public class TestDailyRewardViewModel : IDailyReward
{
    private const int DAYS = 15;

    private readonly List<int> _claimedDays = new List<int>() { 0, 1, 2 };
    private readonly SportsTimeTicks _endDate = new SportsTimeTicks(ServerTime.UtcNow.AddDays(7));

    public int GetRewardedDays()
    {
        return _claimedDays.Count;
    }

    public DailyRewardClaimResult CanClaimDailyReward()
    {
        return _claimedDays.Count < DAYS ? DailyRewardClaimResult.OK : DailyRewardClaimResult.ErrorRewardClaimed;
    }

    public SportsTimeTicks GetEndDate()
    {
        return _endDate;
    }

    public void GetClaimedDays(out List<int> claimedDays)
    {
        claimedDays = new List<int>(_claimedDays);
    }

    public void GetRewardList(out List<DailyRewardTuningData.Reward> rewards)
    {
        rewards = new List<DailyRewardTuningData.Reward>();
        for (int day = 1; day <= DAYS; ++day)
        {
            rewards.Add(new DailyRewardTuningData.Reward(GeneralReward.CreatePremium(10 * day)));
        }
    }

    public bool ClaimRewardForCurrentDay(out GeneralReward rewards)
    {
        if (CanClaimDailyReward() != DailyRewardClaimResult.OK)
        {
            rewards = new GeneralReward();
            return false;
        }

        int day = _claimedDays.Count;
        _claimedDays.Add(day);
        rewards = GeneralReward.CreatePremium(10 * (day + 1));
        return true;
    }
}
