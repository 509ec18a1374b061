namespace ZendaTro
{
    /// <summary>
    /// The stats a client may raise itself; each maps to the AchievementStat of the same name.
    /// </summary>
    public enum ClientAchievementStat
    {
        EvolvePlayer = 0,
        FusePlayer,
        SwapPlayer,
    }
}
