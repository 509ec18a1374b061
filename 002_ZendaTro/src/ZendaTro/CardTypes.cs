namespace ZendaTro
{
    /// <summary>
    /// Kinds of card a pack can hold.
    /// </summary>
    public enum CardTypes
    {
        Player = 0,
        Currency,
    }
}
