/*
 * Outcome of a daily reward claim check: OK (0) or one of two errors.
 */
namespace ZendaTro
{
    public enum DailyRewardClaimResult
    {
        OK = 0,
        ErrorRewardClaimed,
        ErrorRewardExpired,
    }
}
