namespace ZendaTro
{
    /// <summary>
    /// Slow to Fast, then Count, which counts them. Invalid is no speed chosen.
    /// </summary>
    public enum BallSpeed
    {
        Invalid = -1,
        Slow = 0,
        Medium,
        Fast,
        Count,
    }
}
