namespace ZendaTro
{
    /// <summary>
    /// Slow to Fast, then Count, which counts them and also marks no speed chosen (loops run up to
    /// it, and a debug override cycles 0 to 3 with 3 meaning none).
    /// </summary>
    public enum BallSpeed
    {
        Slow = 0,
        Medium,
        Fast,
        Count,
    }
}
