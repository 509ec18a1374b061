/*
 * Exposes a player's daily reward card to the UI. Reads go to the DailyRewardState document, which
 * is fetched again from the game state on each use. Changes go through the transform manager's
 * StartDailyRewardCycle and ClaimDailyReward transforms, each given the current time. The clock
 * can be injected, and every time-dependent check and transform reads it anew.
 */
using ClientInterfaces;
using ZendaTro;
using System;
using System.Collections.Generic;

public class DailyRewardViewModel : IDailyReward
{
    ZendaTro.TransformManager tm;
    GameStateProxy gs;
    DailyRewardTuningData dailyreward;
    Func<SportsTimeTicks> timeFn;

    public DailyRewardViewModel(TransformManager tm, GameStateProxy gs, DailyRewardTuningData dailyreward, Func<SportsTimeTicks> timeFn = null)
    {
        this.tm = tm;
        this.gs = gs;
        this.dailyreward = dailyreward;
        // A caller-supplied clock replaces the server clock so time can be fixed; otherwise each
        // call reads ServerTime again.
        if (timeFn == null)
        {
            this.timeFn = () => { return new SportsTimeTicks(ServerTime.UtcNowTicks); };
        }
        else
        {
            this.timeFn = timeFn;
        }
    }

    /// <summary>
    /// Fetched on every access rather than cached, so reads made after a transform see the updated
    /// document.
    /// </summary>
    DailyRewardState state
    {
        get
        {
            return gs.GetDocument<DailyRewardState>();
        }
    }

    //Get rewards for the user.
    public DailyRewardTuningData.ScheduleType GetRewardScheduleType()
    {
        return state.ScheduleType;
    }

    public int GetRewardDay()
    {
        return state.GetRewardDay((long)timeFn());
    }

    public int GetRewardedDays()
    {
        return state.ClaimedDays.Count;
    }

    public bool IsCardActive()
    {
        return state.IsCardActive((long)timeFn());
    }

    //Can the passed in day be claimed by the user?
    //This returns a typed way of querying the logic & should be used by the UI to determine what is currently claimable.
    //Do not call the TransformApi directly
    public DailyRewardClaimResult CanClaimDailyReward()
    {
        //If we don't have a current card, start one now.
        if (!IsCardActive())
        {
            // Starting a card counts as claimable: OK is returned without asking the new card's
            // state.
            StartNewCard();

            return DailyRewardClaimResult.OK;
        }

        //We have a card!
        return state.CheckDailyReward((long)timeFn());
    }

    public SportsTimeTicks GetEndDate()
    {
        return state.ScheduleEndTime;
    }

    public TimeSpan GetTimeUntilCardExpires()
    {
        // This is negative once the end time has passed. TimeSpan reads the difference as
        // 100-nanosecond ticks, so 36,000,000,000 means one hour.
        return new TimeSpan((long)state.ScheduleEndTime - (long)timeFn());
    }

    public void GetClaimedDays(out List<int> claimedDays)
    {
        // A copy, so the caller may change the list without touching the stored claimed days.
        claimedDays = new List<int>(state.ClaimedDays);
    }

    public void GetRewardList(out List<DailyRewardTuningData.Reward> rewards)
    {
        rewards = new List<DailyRewardTuningData.Reward>(dailyreward.RewardLists[dailyreward.Schedule.ActiveRewardList]);
    }

    public bool StartNewCard()
    {
        bool ret = true;

        if (!IsCardActive())
        {
            var param = new TransformApi.StartDailyRewardCycleParams();
            param.UtcNowTicks = timeFn();
            tm.DoTransform(TransformApi.StartDailyRewardCycle, param);

            ret = true;
        }

        return ret;
    }

    public bool ClaimRewardForCurrentDay(out GeneralReward rewards)
    {
        bool ret = false;

        // Only card activity is checked here, not CheckDailyReward; true means the claim transform
        // ran and its rewards were passed out.
        if (IsCardActive())
        {
            var param = new TransformApi.ClaimDailyRewardParams();
            param.UtcNowTicks = timeFn();

            var result = tm.DoTransformWithResult(TransformApi.ClaimDailyReward, param);
            rewards = result.rewards;

            ret = true;
        }
        else
        {
            rewards = new GeneralReward();
        }

        return ret;
    }
}
