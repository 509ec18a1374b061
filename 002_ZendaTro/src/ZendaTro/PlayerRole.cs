namespace ZendaTro
{
    /// <summary>
    /// The four roles, in the order of PlayerDefs (KPR, DEF, MID, FWD); debug code draws one with
    /// Next(4). None, the role a player is built with, is 0 so that a state written without default
    /// values reads back the same (it shares the value of KPR).
    /// </summary>
    public enum PlayerRole
    {
        KPR = 0,
        DEF,
        MID,
        FWD,
        None = KPR,
    }
}
