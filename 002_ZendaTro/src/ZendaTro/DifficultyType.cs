/*
 * Two difficulty kinds: BALL (0) and Save (1).
 */
namespace ZendaTro
{
    public enum DifficultyType
    {
        BALL = 0,
        Save,
    }
}
