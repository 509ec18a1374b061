/*
 * Names achievement stats, numbered from 1, so 0 matches none.
 */
namespace ZendaTro
{
    public enum AchievementStat
    {
        W = 1,
        L,
        D,
        GP,
        GF,
        GA,
        Complete,
        EvolvePlayer,
        FusePlayer,
        SwapPlayer,
    }
}
