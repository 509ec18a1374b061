/*
 * Plain settable property holders for the leaderboard interfaces. The model holds the near-me and
 * top row arrays, plus the user's position in each.
 */
using System;

public class TestLeaderboardItemModel : IModel, ILeaderboardItemModel
{
    public String Id {get;set;}
    public String TeamId {get;set;}
    public Int32 Rank {get;set;}
    public String TeamName {get;set;}
    public Int32 GamesPlayed {get;set;}
    public String WLD {get;set;}
    public Int32 Streak {get;set;}
    public Int32 Points {get;set;}
}

public class TestLeaderboardModel : IModel, ILeaderboardModel
{
    public String Id {get;set;}
    public Int32 MyIndexInNearMe {get;set;}
    public Int32 MyIndexInTop {get;set;}
    public ILeaderboardItemModel[] NearMeRows {get;set;}
    public ILeaderboardItemModel[] TopRows {get;set;}
}
