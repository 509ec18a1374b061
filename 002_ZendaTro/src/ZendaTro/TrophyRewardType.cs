namespace ZendaTro
{
    /// <summary>
    /// None is no trophy. The sandbox shows every value from FiveRewardTrophies up to Max.
    /// </summary>
    public enum TrophyRewardType
    {
        None = 0,
        FirstQtr,
        SecondQtr,
        ThirdQtr,
        Champion,
        CupFirstQtr,
        CupSecondQtr,
        CupThirdQtr,
        CupChampion,
        FiveRewardTrophies,
        Bronze,
        Silver,
        Gold,
        RookieBronze,
        RookieSilver,
        RookieGold,
        LargeTrophy,
        XLargeTrophy,
        Cup,
        Tournament,
        Max,
    }
}
