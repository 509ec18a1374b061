namespace ZendaTro
{
    /// <summary>
    /// Card rank, lowest first: code compares ranks (rank >= Gold) and a debug override steps up to
    /// RARE_NO_DISPLAY. None (also written Undefined and ERROR) is the unset rank below all others.
    /// The RankNN_ names are other names for the same ranks.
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

        Undefined = None,
        ERROR = None,
        SuperStar = Superstar,
        Rank01_Bronze = Bronze,
        Rank02_Silver = Silver,
        Rank03_Gold = Gold,
        Rank04_Platinum = Platinum,
        Rank05_AllStar = AllStar,
        Rank06_SuperStar = Superstar,
        Rank07_Champion = Champion,
        Rank08_Legend = Legend,
    }
}
