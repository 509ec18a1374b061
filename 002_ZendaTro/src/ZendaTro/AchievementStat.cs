namespace ZendaTro
{
    public enum AchievementStat
    {
        W = 0,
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
