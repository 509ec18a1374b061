namespace ZendaTro
{
    /// <summary>
    /// Countries of the card catalog; NONE must stay last (screens step through every value but
    /// the last).
    /// </summary>
    public enum Country
    {
        Brazil = 0,
        NONE,
    }
}
