namespace ZendaTro
{
    /// <summary>
    /// Slow to Fast, then Count, which also marks no speed chosen (Invalid, Default).
    /// </summary>
    public enum BallSpeed
    {
        Slow = 0,
        Medium,
        Fast,
        Count,

        Invalid = Count,
        INVALID = Count,
        Default = Count,
        BallDefault = Count,
        BallSlow = Slow,
        BallMed = Medium,
        BallFast = Fast,
        BLUE = Slow,
        YELLOW = Medium,
        RED = Fast,
    }
}
