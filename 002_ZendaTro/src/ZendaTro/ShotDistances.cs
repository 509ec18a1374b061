namespace ZendaTro
{
    /// <summary>
    /// None (Invalid, VERY_CLOSE) marks no distance override.
    /// </summary>
    public enum ShotDistances
    {
        None = -1,
        Near = 0,

        Invalid = None,
        VERY_CLOSE = None,
    }
}
