using ZendaTro;

/// <summary>
/// One leaderboard row as the screens show it, read from the server's row data and given its
/// displayed rank. The score is kept exact for sorting; Points is its whole part.
/// </summary>
public class LeaderboardItemModel : IModel, ILeaderboardItemModel
{
    public LeaderboardItemModel(LeaderboardRowData row, int rank)
    {
        Id = row._id;
        TeamId = row._id;
        Rank = rank;
        TeamName = row.name;
        ExactScore = row.score;
        if (row.tracker != null)
        {
            ISeasonRecord record = row.record;
            GamesPlayed = record.GamesPlayed;
            WLD = string.Format("{0:D1}-{1:D1}-{2:D1}", record.Wins, record.Draws, record.Losses);
        }
    }

    /// <summary>
    /// A copy of another row with a new rank.
    /// </summary>
    public LeaderboardItemModel(LeaderboardItemModel other, int rank)
    {
        Id = other.Id;
        TeamId = other.TeamId;
        Rank = rank;
        TeamName = other.TeamName;
        ExactScore = other.ExactScore;
        GamesPlayed = other.GamesPlayed;
        WLD = other.WLD;
        Streak = other.Streak;
    }

    public string Id { get; set; }
    public string TeamId { get; private set; }
    public int Rank { get; private set; }
    public string TeamName { get; private set; }
    public int GamesPlayed { get; private set; }
    public string WLD { get; private set; }
    /// <summary>
    /// The server's rows carry no streak, so this stays 0.
    /// </summary>
    public int Streak { get; private set; }
    public double ExactScore { get; private set; }

    public int Points
    {
        get { return (int)ExactScore; }
    }
}
