namespace ZendaTro
{
    /// <summary>
    /// Console lines of the game state library; they go to its log.
    /// </summary>
    public static class DebugConsole
    {
        public static void Log(string message)
        {
            Util.Debug.Log(message);
        }
    }
}
