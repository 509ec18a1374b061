/*
 * Plain tuning classes for tournaments. A tuning object holds tournaments, point maps,
 * infographics, trophies and banners in dictionaries keyed by name, plus timing limits with
 * defaults. Each tournament pairs a start schedule with a snapshot of cost, rewards, point map
 * name, title and trophy.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
	public class TournamentPointMap
	{
		public enum Type
		{
			GoalDifferential, MatchResult
		}

		public Type MapType;
		public hhDictionary<string, int> Map;
		public int CleanSheetBonus;
	}

	public class TournamentSnapshotData
	{
		public MatchInfoData MatchCost;
		public Dictionary<string, LadderReward> PlaceRewards;
		public AchievementTuningData ProgressionRewards;
		public string PointMap;
		public string Title;
		public TournamentTrophyData TrophyData;
	}

	public class TournamentTrophyData
	{
		public string Key;
		public System.Collections.Generic.List<byte>PrimaryColor;
		public System.Collections.Generic.List<byte>SecondaryColor;
	}

	public class TournamentData
	{
		public TournamentStartData Schedule;
		public TournamentSnapshotData Snapshot;
		public string InfographicKey;
		public string BannerKey;

		/// <summary>
		/// Stores the given objects by reference and writes the title into the snapshot, so the
		/// caller's snapshot object is changed as well.
		/// </summary>
		public void TestSetup(string title, TournamentStartData startData, TournamentSnapshotData snapShot)
		{
			Schedule = startData;
			Snapshot = snapShot;
			Snapshot.Title = title;
		}
	}

	public class TournamentTuningData
	{
		public hhDictionary<string, TournamentData> TournamentDict;
		public hhDictionary<string, TournamentPointMap> PointMapDict;
		public hhDictionary<string, TutorialDialogData> InfographicDict;
		public hhDictionary<string, string> TrophyDict;
		public hhDictionary<string, string> BannerDict;

		public int LeaderboardUpdateMaxFrequencySeconds = 30;
		public int FinalizationGracePeriodSeconds = 300;
		public int FinalizationClientDelayMinSeconds = 30;
		public int FinalizationClientDelayMaxSeconds = 90;
		public int ClientMatchStartGraceTimeSeconds = 10;

		/// <summary>
		/// Two days: the TimeSpan arguments are days, hours, minutes and seconds.
		/// </summary>
		public TimeSpan UpcomingStartTimeWindow = new TimeSpan(2, 0, 0, 0);

		public List<string> TournamentList = new List<string>();
		public int MatchHistoryNumGames = 20;

		public TournamentTuningData()
		{
		}

		/// <summary>
		/// Registers one tournament under the same name in TournamentList, TournamentDict and
		/// PointMapDict; the infographic, trophy and banner dictionaries stay null.
		/// </summary>
		public TournamentTuningData(string tournamentName, TournamentData data, TournamentPointMap pointMap)
		{
			TournamentList.Add(tournamentName);

			TournamentDict = new hhDictionary<string, TournamentData>();
			TournamentDict.Add(tournamentName, data);

			PointMapDict = new hhDictionary<string, TournamentPointMap>();
			PointMapDict.Add(tournamentName, pointMap);
		}
	}
}
