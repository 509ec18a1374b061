namespace ZendaTro
{
    /// <summary>
    /// Kinds of inventory item; the card inventory keeps one list for each value below Count. any
    /// is no item.
    /// </summary>
    public enum InventoryItemType
    {
        any = -1,
        Player = 0,
        Boost,
        Evolution,
        Ability,
        Currency,
        Count,
    }
}
