/// <summary>
/// Declares one read-only leaderboard row for a team, keyed by the Id from IModel.
/// </summary>
public interface ILeaderboardItemModel : IModel
{
  string TeamId { get; }
  int Rank { get; }
  string TeamName { get; }
  int GamesPlayed { get; }
  string WLD { get; }
  int Streak { get; }
  int Points { get; }

}
