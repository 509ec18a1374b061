namespace ZendaTro
{
    /// <summary>
    /// The four roles, in the order of PlayerDefs (KPR, DEF, MID, FWD); debug code draws one with
    /// Next(4). Goalkeeper and Goalie are other names for KPR.
    /// </summary>
    public enum PlayerRole
    {
        None = -1,
        KPR = 0,
        DEF,
        MID,
        FWD,

        Goalkeeper = KPR,
        Goalie = KPR,
    }
}
