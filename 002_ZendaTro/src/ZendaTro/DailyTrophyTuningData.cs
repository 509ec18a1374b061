/*
 * Describes daily trophy tuning as plain data: setup values such as duration, rating range, table
 * size and rank colours, a snapshot with points, score-difference tables and table parameters, and
 * reward and matchmaking maps per trophy type. There is no logic here; the code that reads these
 * objects decides how the fields combine.
 */
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    public class DailyTrophyTuningData
    {
        public class DailyTrophyMatchmakingData
        {
            public string Difficulty;
            /// <summary>
            /// Seeding and the ScoreDiff inner maps are SortedDictionary, so their entries
            /// enumerate in key order under the default comparer.
            /// </summary>
            public SortedDictionary<string, int> Seeding;
        }

        public class TableParams
        {
            public int NumGames;
            public int MinGP;
            public float MinFirstGamePlayDelay;
            public DailyTrophyMatchmakingData Matchmaking;
            public Dictionary<string, SimUtil.TeamArchetype> TeamArchetypes;
        }

        public class SnapshotData
        {
            public Dictionary<MatchResult, int> Points;
            public Dictionary<MatchResult, SortedDictionary< int, int>> ScoreDiff;
            public TableParams Table;

            public Dictionary<int, string> PlaceRewards; 
            public string CompletionReward;
        }
            
        public class SetupData
        {
            public TimeSpan Duration;
            public int RatingRange;
            public MatchInfoData MatchInfo;
            public int TableSize;
            public Dictionary<int, ColorData> TableRankColors;
        }
        
        public SetupData Setup;
        public SnapshotData Snapshot;

        public Dictionary<DailyTrophyType, Dictionary<string, LadderReward>> Rewards;
        public Dictionary<DailyTrophyType, DailyTrophyMatchmakingData> Matchmaking;
        public Dictionary<string, SimUtil.TeamArchetype> TeamArchetypes;

    }
}
