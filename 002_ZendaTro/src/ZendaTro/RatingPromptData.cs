namespace ZendaTro
{
    /// <summary>
    /// When to show the rating prompt: hours after install, games after a yes, hours after a no.
    /// </summary>
    public class RatingPromptData
    {
        public int hoursUntilPrompt;
        public int gamesUntilPrompt;
        public int hoursUntilReprompt;
    }
}
