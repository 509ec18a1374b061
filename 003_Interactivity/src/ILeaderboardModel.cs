/// <summary>
/// Declares a leaderboard with top rows and near-me rows, each with the player's index.
/// </summary>
public interface ILeaderboardModel : IModel
{
  int MyIndexInNearMe { get; }
  int MyIndexInTop { get; }
  ILeaderboardItemModel[] NearMeRows { get; }
  ILeaderboardItemModel[] TopRows { get; }
}
