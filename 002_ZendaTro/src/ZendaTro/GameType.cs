/*
 * Game modes numbered 0 to 4, from INITIAL_TUTORIAL_GAME to CUP_MODE.
 */
namespace ZendaTro
{
    public enum GameType
    {
        INITIAL_TUTORIAL_GAME = 0,
        QUICK_MATCH,
        DAILY_TROPHY,
        TOURNAMENT,
        CUP_MODE,
    }
}
