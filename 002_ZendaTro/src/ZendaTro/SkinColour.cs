namespace ZendaTro
{
    /// <summary>
    /// All switches the colour filter off when parts are chosen.
    /// </summary>
    public enum SkinColour
    {
        All = -1,
    }
}
