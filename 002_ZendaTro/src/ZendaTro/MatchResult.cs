namespace ZendaTro
{
    /// <summary>
    /// The three outcomes are 0, 1 and 2 (records are indexed by them); Count marks no result yet.
    /// </summary>
    public enum MatchResult
    {
        Win = 0,
        Draw,
        Loss,
        Count,
    }
}
