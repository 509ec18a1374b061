/*
 * Declares a game-service facade for sign-in and sign-out, leaderboards, achievements and the
 * player's profile photo, plus the time scopes a leaderboard can show. Most methods return void.
 * The events name success and failure outcomes for authentication, achievement loading and
 * unlocking, score posting and profile photos, and each failure event carries a string. IsSignedIn
 * and the alias and id getters read the current player.
 */
using System;

///////////////////////////////////////////////////////////////////////////////
///
///  IHHGameService -  IHHGameService Interface
///
///////////////////////////////////////////////////////////////////////////////

public enum HHGameServiceTimeScope 
{
  Today,
  Week,
  AllTime
}

public interface IHHGameService
{
  event Action Authenticated;
  event Action<string> FailedToAuthenticate;
  event Action AchievementsLoaded;
  event Action<string> FailedToLoadAchievements;
  event Action<string> ScorePosted;
  event Action<string> FailedToPostScore;
  event Action PlayerLoggedOut;
  event Action<string> ProfilePhotoLoaded;
  event Action<string> ProfilePhotoFailedToLoad;
  event Action<string> AchievementUnlocked;
  event Action<string> AchievementFailedToUnlock;
  void Authenticate();
  void SignOut();
  string GetPlayerAlias();
  string GetPlayerId();
  void GetProfilePhoto();
  void ShowLeaderboards();
  void ShowLeaderboard(string leaderboardId);
  /// <summary>
  /// Overload that also picks a time scope: today, week or all time.
  /// </summary>
  void ShowLeaderboard(string leaderboardId, HHGameServiceTimeScope timeScope);
  void PostScore(long score, string leaderboardId);
  void ShowAchievements();
  void UnlockAchievement(string achieveId);
  void IncrementAchievement (string achieveId, int percent);
  bool IsSignedIn { get; }
}
