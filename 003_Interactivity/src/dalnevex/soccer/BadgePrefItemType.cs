namespace dalnevex.soccer
{
    /// <summary>
    /// The badge items BadgeManagerBehaviour keeps in the player prefs; each is saved under its name.
    /// </summary>
    public enum BadgePrefItemType
    {
        ViewedPlayers,
        TrophyRewardCount,
        TournamentRewardCount,
        TournamentActiveCount,
        ViewedSwap,
        ViewedCombine,
        ViewedNewCupGroups,
        CountryCounts
    }
}
