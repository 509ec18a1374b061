namespace ZendaTro
{
    /// <summary>
    /// Player kinds of PlayerDefs; opponent pools are built for the first two values.
    /// </summary>
    public enum PlayerType
    {
        Keeper = 0,
        Fielder,
    }
}
