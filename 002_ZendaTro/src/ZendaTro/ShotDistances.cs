namespace ZendaTro
{
    /// <summary>
    /// Invalid marks no distance override.
    /// </summary>
    public enum ShotDistances
    {
        Invalid = -1,
        Near = 0,
    }
}
