namespace dortelor.game
{
    /// <summary>
    /// Languages, named as dortelor.tech.PlatformSettings.GetLanguage names them: the ones the game
    /// can be shown in, and the ones that need the system font fallback.
    /// </summary>
    public static class AppInfo
    {
        public static readonly string[] EnabledLanguages = { "English" };
        public static readonly string[] AsianLanguages = { "Chinese_Simplified", "Chinese_Traditional", "Japanese", "Korean" };
    }
}
