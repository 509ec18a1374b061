namespace ZendaTro
{
    /// <summary>
    /// Invalid marks no angle override.
    /// </summary>
    public enum ShotAngles
    {
        Invalid = -1,
    }
}
