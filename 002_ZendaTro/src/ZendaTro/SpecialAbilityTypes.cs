namespace ZendaTro
{
    /// <summary>
    /// Invalid and None both mean the card has no special ability.
    /// </summary>
    public enum SpecialAbilityTypes
    {
        Invalid = -1,
        None = 0,
    }
}
