/*
 * Declares a tournament model and the enums for its type, trophy colours and completion state. The
 * model holds title, place, matches left, time left, total points and a point map per match
 * result. Its leaderboard is refreshed through UpdateLeaderboard, which takes a completion
 * callback. Start, Complete, Stop, Restart and Refresh drive its life, and Complete passes an int
 * and a reward to a callback.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using ZendaTro;

public enum TournamentType
{
  UnlimitedMatches,
  LimitedMatches,
  /// <summary>
  /// Count is 3 here; PersonalBest follows it with value 3 + 1 = 4.
  /// </summary>
  Count,
  PersonalBest
}

public enum TournamentTrophyColorType
{
  Primary,
  Secondary,
  Count
}

public enum TournamentCompletionState
{
  Finished,
  Finalizing,
  InProgress,
  NotStarted_Available,
  NotStarted_Upcoming,
  /// <summary>
  /// Count is 5; InProgress_DontCare follows it with value 6.
  /// </summary>
  Count,
  InProgress_DontCare
}

public interface ITournament : IModel
{
  string Title { get; set; }
  string TrophyModelName { get; set; }
  int Place { get; set; }
  int Matches { get; set; }
  int MatchesLeft { get; set; }
  TimeSpan TimeLeft { get; set; }
  TournamentCompletionState State { get; set; }
  ILeaderboardItemModel MyLeaderboard { get; set; }
  TournamentType Type { get; set; }
  ILeaderboardModel Leaderboard { get; }
  void UpdateLeaderboard(Action onComplete, bool forceRefresh = false);
  string RewardTierKey { get; set; }
  int TotalPoints { get; set; }
  string BannerName { get; set; }
  TournamentInfographic Infographic { get; set; }
  hhDictionary<TournamentTrophyColorType, ColorData> Colors { get; set; }
  hhDictionary<MatchResult, int> PointMap { get; set; }

  /// <summary>
  /// maxTierRewards defaults to Int32.MaxValue, the largest int.
  /// </summary>
  List<ITournamentRewards> GetRewardTierRewards(bool playerTier, int maxTierRewards = Int32.MaxValue);
  bool Start();
  void Complete(Action<int, GeneralReward> onComplete);
  void Stop();
  void Restart();
  void Refresh();
  
}
