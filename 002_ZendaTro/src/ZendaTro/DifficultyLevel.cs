namespace ZendaTro
{
    /// <summary>
    /// Five levels from VERY_EASY (-2) to VERY_HARD (2): a level steps down by one towards
    /// VERY_EASY, and array indexes count from VERY_EASY. Count marks no override (the level is then
    /// worked out from the skill difference).
    /// </summary>
    public enum DifficultyLevel
    {
        VERY_EASY = -2,
        EASY = -1,
        AVERAGE = 0,
        HARD = 1,
        VERY_HARD = 2,
        Count = 3,
    }
}
