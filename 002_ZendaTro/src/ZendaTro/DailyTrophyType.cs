namespace ZendaTro
{
    /// <summary>
    /// Team records are kept for every value from DailyAll up to Count.
    /// </summary>
    public enum DailyTrophyType
    {
        DailyAll = 0,
        Intro,
        Pro,
        Count,
    }
}
