/*
 * Read-only season totals of results and goals, with an indexer that takes a MatchResult.
 */
namespace ZendaTro
{
    public interface ISeasonRecord
    {
        int Wins { get; }
        int Losses { get; }
        int Draws { get; }
        int GoalsConceded { get; }
        int GoalsScored { get; }
        int GamesPlayed { get; }
        int this[MatchResult result] { get; }
    }
}
