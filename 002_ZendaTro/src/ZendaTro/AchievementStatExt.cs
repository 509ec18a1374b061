/*
 * Helpers for the achievement stat store: one reads a reward's progress from a tracker, and the
 * others map match results and client-side stat kinds onto AchievementStat keys.
 */
namespace ZendaTro
{
    public static class AchievementStatExt
    {
        public static int GetUserValue(this AchievementReward reward, AchievementStatTracker tracker)
        {
            // Uses the same summed lookup as UpdateAchievements, so this is the value that gets
            // compared with the reward's threshold.
            return tracker.GetValueSum(reward.Stat, reward.CategoryList);
        }

        public static AchievementStat ToAchievementStat(this MatchResult result)
        {
            switch (result)
            {
                case MatchResult.Win:
                    return AchievementStat.W;
                case MatchResult.Loss:
                    return AchievementStat.L;
                case MatchResult.Draw:
                    return AchievementStat.D;
                default:
                    // Any other result has no stat key, so it throws rather than being counted.
                    throw new InvalidTransformationException();
            }
        }

        public static AchievementStat ToAchievementStat(this ClientAchievementStat stat)
        {
            switch (stat)
            {
                case ClientAchievementStat.EvolvePlayer:
                    return AchievementStat.EvolvePlayer;
                case ClientAchievementStat.FusePlayer:
                    return AchievementStat.FusePlayer;
                case ClientAchievementStat.SwapPlayer:
                    return AchievementStat.SwapPlayer;
                default:
                    throw new InvalidTransformationException();
            }
        }
    }
}
