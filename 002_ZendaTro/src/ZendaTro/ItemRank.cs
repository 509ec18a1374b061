namespace ZendaTro
{
    /// <summary>
    /// Card rank, lowest first: code compares ranks (rank >= Gold) and a debug override steps up to
    /// RARE_NO_DISPLAY. None is the unset rank, below all others.
    /// </summary>
    public enum ItemRank
    {
        None = -1,
        Bronze = 0,
        Silver,
        Gold,
        Platinum,
        AllStar,
        Superstar,
        Champion,
        Legend,
        Custom,
        RARE,
        RARE_NO_DISPLAY,
    }
}
