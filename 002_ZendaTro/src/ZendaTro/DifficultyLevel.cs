namespace ZendaTro
{
    /// <summary>
    /// Five levels from VERY_EASY (-2) to VERY_HARD (2): a level steps down by one towards
    /// VERY_EASY, and array indexes are taken from NEGATIVE_TWO. Count marks no override; INVALID
    /// means not set yet.
    /// </summary>
    public enum DifficultyLevel
    {
        VERY_EASY = -2,
        EASY = -1,
        AVERAGE = 0,
        HARD = 1,
        VERY_HARD = 2,
        Count = 3,
        INVALID = 4,

        NEGATIVE_TWO = VERY_EASY,
        TWO = VERY_HARD,
        LEVEL1 = VERY_EASY,
        LEVEL2 = EASY,
        LEVEL3 = AVERAGE,
        LEVEL4 = HARD,
        LEVEL5 = VERY_HARD,
        VeryEasy = VERY_EASY,
        Easy = EASY,
        Medium = AVERAGE,
        Neutral = AVERAGE,
        Hard = HARD,
        VeryHard = VERY_HARD,
        NIS = VERY_EASY,
        WORST_LUCK = VERY_EASY,
        GOOD_LUCK = VERY_HARD,
        ERASE_DATA = VERY_EASY,
        NOT_FOUND = Count,
        Invalid = INVALID,
        DEFAULT = INVALID,
    }
}
