namespace ZendaTro
{
    /// <summary>
    /// The user (0) and the opponent; SIZE counts them.
    /// </summary>
    public enum TeamType
    {
        User = 0,
        Opponent,
        SIZE,
    }
}
