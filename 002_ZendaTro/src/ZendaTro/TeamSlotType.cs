namespace ZendaTro
{
    /// <summary>
    /// The five lineup slots of PlayerDefs; a new team puts its i-th starter in slot i, so the order
    /// is that of the starter pack roles (KPR, DEF, MID, MID, FWD). COUNT is the number of slots.
    /// None, the slot of a card outside the lineup, is 0: a player is built with it, and a state
    /// written without default values must read back the same (so None and K share the value).
    /// INVALID marks no slot found.
    /// </summary>
    public enum TeamSlotType
    {
        INVALID = -1,
        K = 0,
        D,
        M1,
        M2,
        F,
        COUNT,
        None = K,
    }
}
