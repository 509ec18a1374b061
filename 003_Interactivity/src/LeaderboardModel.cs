/*
 * Builds the two leaderboard views, the top list and the list around the player, from rank-keyed
 * maps. The constructor merges the client's local score into both maps, turns each map into rows
 * sorted by score and renumbered, and records where the client's row sits. If the client is
 * missing from a view, its row may be added and the rows rebuilt, so the index is looked up again
 * after each rebuild.
 */
using System;
using System.Linq;
using dortelor.tech;

public class LeaderboardModel: IModel, ILeaderboardModel
{
    private readonly LeaderboardItemModel[] _NearMeRows;
    private readonly LeaderboardItemModel[] _TopRows;

    public LeaderboardModel(ZendaTro.LeaderboardRankMap ranks, string id, ZendaTro.LeaderboardRowData clientLeaderboardRowData)
    {
      Id = id;

      // Done before PopulateRows so the sort and renumbering see the higher local score.
      UpdateWithClientLocalScore(ranks.top, clientLeaderboardRowData);
      UpdateWithClientLocalScore(ranks.near, clientLeaderboardRowData);

      PopulateRows(ranks.top, out _TopRows);
      MyIndexInTop = FindMyIndex(_TopRows, clientLeaderboardRowData._id);

      // The client is appended only when the top list came back shorter than requested; key Count
      // + 1 is positive, so with an empty map the ranks start at 1.
      if(ranks.top.Count < ranks.request_size_top && MyIndexInTop < 0)
      {
        ranks.top[ranks.top.Count + 1] = clientLeaderboardRowData;
        PopulateRows(ranks.top, out _TopRows);
        MyIndexInTop = FindMyIndex(_TopRows, clientLeaderboardRowData._id);
      }

      bool neardoesntexist = ranks.near.Count == 0;
      if (neardoesntexist) // want to show top players if we're already at the top
      {
        ranks.near = new hhSortedDictionary<int, ZendaTro.LeaderboardRowData>(ranks.top);
      }
      PopulateRows(ranks.near, out _NearMeRows);
      MyIndexInNearMe = FindMyIndex(_NearMeRows, clientLeaderboardRowData._id);
      if (MyIndexInNearMe < 0)
      {
        // Key -1 is skipped when finding minRank, so the client's rank comes only from its sorted
        // position.
        ranks.near[-1] = clientLeaderboardRowData;
        PopulateRows(ranks.near, out _NearMeRows);
        MyIndexInNearMe = FindMyIndex(_NearMeRows, clientLeaderboardRowData._id);
        if (neardoesntexist)
        {
          // Here the near view is the top list, which the client could not join, so the renumbered
          // rank is replaced with leaderboard_size + 1.
          _NearMeRows[MyIndexInNearMe] = new LeaderboardItemModel(_NearMeRows[MyIndexInNearMe], ranks.leaderboard_size + 1);
        }
      }
    }
    
    /// <summary>
    /// Only the first row with the client's id is changed, and only when its stored score is lower.
    /// </summary>
    void UpdateWithClientLocalScore(hhSortedDictionary<int, ZendaTro.LeaderboardRowData> leaderboard, ZendaTro.LeaderboardRowData clientLeaderboardRowData)
    {
      foreach(var pair in leaderboard)
      {
        var rank = pair.Key;
        var row = pair.Value;
        if(row._id == clientLeaderboardRowData._id && row.score < clientLeaderboardRowData.score)
        {
          row.score = clientLeaderboardRowData.score;
          row.tracker = clientLeaderboardRowData.tracker;
          break;
        }
      }
    }

    /// <summary>
    /// Returns -1 when the id is absent.
    /// </summary>
    int FindMyIndex(LeaderboardItemModel[] rows, string myTeamId)
    {
      var MyIndex = -1;
      for (int i = 0; i < rows.Length; i++)
      {
        if (rows[i].TeamId == myTeamId)
        {
          MyIndex = i;
          break;
        }
      }
      return MyIndex;
    }

    /// <summary>
    /// Ranks come from sorted position: keys 5, 6 and -1 with scores 100, 80 and 90 become 100, 90,
    /// 80 ranked 5, 6, 7.
    /// </summary>
    void PopulateRows(hhSortedDictionary<int, ZendaTro.LeaderboardRowData> data, out LeaderboardItemModel[] rows)
    {
      var count = data == null ? 0 : data.Count;
      rows = new LeaderboardItemModel[count];

      if (data != null)
      {
        var minRank = Int32.MaxValue;
        var index = 0;
        foreach (var pair in data)
        {
          var rank = pair.Key;
          var row = pair.Value;
          if (rank > 0)
          {
            minRank = Math.Min(rank, minRank);
          }
          rows[index++] = new LeaderboardItemModel(row, rank);
        }

        // Descending by ExactScore; Array.Sort does not keep the original order of ties.
        Array.Sort(rows, delegate (LeaderboardItemModel a, LeaderboardItemModel b)
        {
          if (a.ExactScore == b.ExactScore)
          {
            return 0;
          }
          if (a.ExactScore > b.ExactScore)
          {
            return -1;
          }

          return 1;
        });

        for (int i = 0; i < rows.Length; i++)
        {
          rows[i] = new LeaderboardItemModel(rows[i], minRank + i);
        }
      }
    }

    public string Id { get; set; }
    public int MyIndexInNearMe { get; set; }
    public int MyIndexInTop { get; set; }
    public ILeaderboardItemModel[] NearMeRows { get { return _NearMeRows; } }
    public ILeaderboardItemModel[] TopRows { get { return _TopRows; } }
  }
