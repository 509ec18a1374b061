/*
 * Instance creates the game service on its first call and returns that same object afterwards.
 * Only Instance assigns _instance, so callers always get an UnavailableGameService. That service
 * answers synchronously: a request that has a failure event raises it inside the call, before the
 * call returns, so a caller must subscribe before calling. The show and sign-out methods do
 * nothing.
 */
using System;

/// <summary>
/// Hands out the platform's game service (leaderboards, achievements). A platform without one gets
/// a service that is never signed in and reports every request as failed through its events.
/// </summary>
public static class HHGameServiceManager
{
	private static IHHGameService _instance;

	public static IHHGameService Instance()
	{
		if (_instance == null)
		{
			_instance = new UnavailableGameService();
		}
		return _instance;
	}

	private class UnavailableGameService : IHHGameService
	{
		private const string ERROR = "No game service on this platform";

		/// <summary>
		/// The success events here are never raised by this class.
		/// </summary>
		public event Action Authenticated;
		public event Action<string> FailedToAuthenticate;
		public event Action AchievementsLoaded;
		public event Action<string> FailedToLoadAchievements;
		public event Action<string> ScorePosted;
		public event Action<string> FailedToPostScore;
		public event Action PlayerLoggedOut;
		public event Action<string> ProfilePhotoLoaded;
		public event Action<string> ProfilePhotoFailedToLoad;
		public event Action<string> AchievementUnlocked;
		public event Action<string> AchievementFailedToUnlock;

		public bool IsSignedIn
		{
			get { return false; }
		}

		public void Authenticate()
		{
			// The null check is needed because raising an event with no subscribers would throw a
			// NullReferenceException.
			if (FailedToAuthenticate != null)
			{
				FailedToAuthenticate(ERROR);
			}
		}

		public void SignOut()
		{
		}

		/// <summary>
		/// The player alias and player ID come back empty rather than null.
		/// </summary>
		public string GetPlayerAlias()
		{
			return string.Empty;
		}

		public string GetPlayerId()
		{
			return string.Empty;
		}

		public void GetProfilePhoto()
		{
			if (ProfilePhotoFailedToLoad != null)
			{
				ProfilePhotoFailedToLoad(ERROR);
			}
		}

		public void ShowLeaderboards()
		{
		}

		public void ShowLeaderboard(string leaderboardId)
		{
		}

		public void ShowLeaderboard(string leaderboardId, HHGameServiceTimeScope timeScope)
		{
		}

		public void PostScore(long score, string leaderboardId)
		{
			if (FailedToPostScore != null)
			{
				FailedToPostScore(ERROR);
			}
		}

		public void ShowAchievements()
		{
			if (FailedToLoadAchievements != null)
			{
				FailedToLoadAchievements(ERROR);
			}
		}

		public void UnlockAchievement(string achieveId)
		{
			// The failure event gets the achievement ID, not the ERROR text.
			if (AchievementFailedToUnlock != null)
			{
				AchievementFailedToUnlock(achieveId);
			}
		}

		/// <summary>
		/// The percent is ignored, and the failure goes through the unlock failure event with the
		/// ID.
		/// </summary>
		public void IncrementAchievement(string achieveId, int percent)
		{
			if (AchievementFailedToUnlock != null)
			{
				AchievementFailedToUnlock(achieveId);
			}
		}
	}
}
