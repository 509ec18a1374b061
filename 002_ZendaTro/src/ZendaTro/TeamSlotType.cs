namespace ZendaTro
{
    /// <summary>
    /// The five lineup slots of PlayerDefs; a new team puts its i-th starter in slot i, so the order
    /// is that of the starter pack roles (KPR, DEF, MID, MID, FWD). COUNT is the number of slots.
    /// </summary>
    public enum TeamSlotType
    {
        None = -1,
        K = 0,
        D,
        M1,
        M2,
        F,
        COUNT,

        INVALID = None,
        ERROR = None,
        FIRST = K,
        LAST = F,
        Goalkeeper = K,
        GOALIE = K,
        SLOT_00 = K,
        DEFENSE = D,
        PG = D,
        MIDFIELD = M1,
        OFFSENSE = M2,
        OFFSENSE_2 = F,
    }
}
