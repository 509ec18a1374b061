namespace ZendaTro
{
    /// <summary>
    /// None (Invalid, INVALID) marks no angle override.
    /// </summary>
    public enum ShotAngles
    {
        None = -1,

        Invalid = None,
        INVALID = None,
    }
}
