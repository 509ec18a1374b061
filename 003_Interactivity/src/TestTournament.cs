/*
 * Supplies a fixed, in-memory tournament for the tournament selection flow. Its auto-properties
 * hold whatever a manager fills in, while the infographic, colours, point map and leaderboard
 * getters build new objects on every read and their setters discard any value. Complete hands back
 * a reward of 10 Premium currency, UpdateLeaderboard waits one second off the calling path before
 * calling back, and reward tiers come back empty.
 */
using System;
using ClientInterfaces;
using dortelor.tech;
using ZendaTro;

/// <summary>
/// Class for testing with a list of tournaments. Only properties for Tournament Selection Flow are supported. 
/// </summary>
public class TestTournament : IModel, ITournament
{
    public TestTournament()
    {

    }
    #region ITournament Members
    /// <summary>
    /// These are explicit implementations, so ITournament's TimeSpan TimeLeft is storage separate
    /// from the public DateTime TimeLeft below and is reachable only through an ITournament
    /// reference.
    /// </summary>
    TimeSpan ITournament.TimeLeft { get; set; }
    ILeaderboardItemModel ITournament.MyLeaderboard { get; set; }
    #endregion

    #region ITournament Members
    public string Id { get; set; }
    public string Title { get; set; }
    public int Place { get; set; }
    public int Matches { get; set; }
    public int MatchesLeft { get; set; }
    public DateTime TimeLeft { get; set; }
    public TournamentCompletionState State { get; set; }
    public int TotalPoints { get; set; }
    public string BannerName { get; set; }
    /// <summary>
    /// Returns a new object on every get, and an assigned value is dropped.
    /// </summary>
    public TournamentInfographic Infographic
    {
        get { return new TournamentInfographic(); }
        set { }
    }
    /// <summary>
    /// Builds a new two-entry map of debug primary and secondary colours on every read.
    /// </summary>
    public hhDictionary<TournamentTrophyColorType, ColorData> Colors
    {
        get { return new hhDictionary<TournamentTrophyColorType, ColorData>() { 
            { TournamentTrophyColorType.Primary,TournamentUtil.GetPrimaryColorDebug() }, 
            { TournamentTrophyColorType.Secondary,TournamentUtil.GetSecondaryColorDebug() } }; }
        set { }
    }

    public hhDictionary<MatchResult, int> PointMap
    {
        get { return new hhDictionary<MatchResult, int>() { 
            { MatchResult.Win, 1 }, 
            { MatchResult.Draw, 3 }, 
            { MatchResult.Loss, 0 } }; }
        set { }
    }


    public bool Start()
    {
        return true;
    }
    public void Stop()
    {

    }
    /// <summary>
    /// The callback runs synchronously with 0 and a freshly built reward. A null callback means
    /// nothing happens.
    /// </summary>
    public void Complete(Action<int, GeneralReward> onComplete)
    {
        if (onComplete != null)
        {
            GeneralReward GeneralReward = new GeneralReward();
            GeneralReward.Title = "WUZZUP!?";
            GeneralReward.Currency = new System.Collections.Generic.Dictionary<CurrencyType, int>();
            GeneralReward.Currency.Add(CurrencyType.Premium, 10);
            onComplete(0, GeneralReward);
        }
    }

    public void Restart()
    {

    }

    public void Refresh()
    {

    }

    public void UpdateLeaderboard(Action onComplete, bool forceRefresh)
    {
        // The one-second sleep runs inside the RunAsync work item, and onComplete is handed to
        // QueueOnMainThread instead of being called directly. forceRefresh is ignored.
        Loom.RunAsync(() => //simulate async call
             {
                 System.Threading.Thread.Sleep(1000); // quietly add some delay between the operations.
                 Loom.QueueOnMainThread(() =>
                 {
                     if (onComplete != null)
                     {
                         onComplete();
                     }
                 }
                 );
             }
            );
    }

    /// <summary>
    /// Each read builds a new model with 20 top rows ranked 1 to 20 and 50 near-me rows ranked 101
    /// to 150, all with 20 points. MyIndexInNearMe of 25 selects the row ranked 126, because index
    /// 0 holds rank 101.
    /// </summary>
    public ILeaderboardModel Leaderboard
    {
        get
        {
            TestLeaderboardModel leaderboardModel = new TestLeaderboardModel();
            System.Collections.Generic.List<ILeaderboardItemModel> toprows = new System.Collections.Generic.List<ILeaderboardItemModel>();
            System.Collections.Generic.List<ILeaderboardItemModel> nearMeRows = new System.Collections.Generic.List<ILeaderboardItemModel>();
            for (int i = 0; i < 20; i++)
            {
                TestLeaderboardItemModel leaderboardItemModel = new TestLeaderboardItemModel();
                leaderboardItemModel.Rank = i + 1;
                leaderboardItemModel.Points = 20;
                leaderboardItemModel.TeamName = "Team #" + (i + 1);
                toprows.Add(leaderboardItemModel);
            }
            // generate a middle portion for far way ranks
            for (int i = 100; i < 150; i++)
            {
                TestLeaderboardItemModel leaderboardItemModel = new TestLeaderboardItemModel();
                leaderboardItemModel.Rank = i + 1;
                leaderboardItemModel.Points = 20;
                leaderboardItemModel.TeamName = "Team #" + (i + 1);
                nearMeRows.Add(leaderboardItemModel);
            }
            leaderboardModel.TopRows = toprows.ToArray();
            leaderboardModel.MyIndexInNearMe = 25;
            leaderboardModel.NearMeRows = nearMeRows.ToArray();
            return leaderboardModel;
        }
        set { }
    }

    #endregion

    public string RewardTierKey { get; set; }
    /// <summary>
    /// Ignores both arguments and returns a new empty list.
    /// </summary>
    public System.Collections.Generic.List<ITournamentRewards> GetRewardTierRewards(bool playerTier, int maxTierRewards = Int32.MaxValue)
    {
        return new System.Collections.Generic.List<ITournamentRewards>();
    }

    public string TrophyModelName { get; set; }

    public TournamentType Type { get; set; }
}
