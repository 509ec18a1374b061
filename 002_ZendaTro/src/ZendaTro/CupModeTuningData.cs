/*
 * Declares the tuning shape for cup mode: a shared Setup holding snapshot values, a string-keyed
 * map of cup groups and a string-keyed map of cups. Each CupData combines a structure choice with
 * team counts, rewards, opponent ranges, a prerequisite, a reward class and match settings. Each
 * GroupData lists cup keys alongside its display fields. The types only carry data and have no
 * methods, so every rule about how the fields relate is applied by the code that reads them.
 */
using System.Collections.Generic;
using dortelor.tech;

namespace ZendaTro
{
    public class CupModeTuningData
    {
        public enum StructureType
        {
            Table,
            Knockout,
            TableKnockout,
            /// <summary>
            /// Count follows the three real structures, so its value is 3 and it gives the number
            /// of choices rather than naming a structure.
            /// </summary>
            Count
        }
  
        public class OpponentPropertyData
        {
            public string TeamName;
            public string TextureId;
            public string PaletteId;
            public string Difficulty;
        }
        
        public class CupOpponentData
        {
            public List<int> SkillRange;
            public List<string> RankRange;
            public List<OpponentPropertyData> Properties;
        }
        
        public class PrerequisiteData
        {
            public string[] CupsWonKeys;
        }
        
        public class SnapshotData
        {
            public MatchInfoData RestartCost;
            /// <summary>
            /// SortedDictionary keeps the inner int keys in ascending order, so enumerating a
            /// result's entries visits them from the lowest key to the highest.
            /// </summary>
            public hhDictionary<MatchResult, SortedDictionary< int, int>> ScoreDiff;
            public float DrawPercentage;
        }
            
        public class SetupData
        {
            public SnapshotData Snapshot;
        }
        
        public class GroupData
        {
            public string Title;
            public string Desc;
            public string[] CupKeys;
            public string BackgroundImage;
            public int ScrollerIndex;
            public bool Hidden;
        }
        
        public class TrophyData
        {
            public string ModelName;
            public int SlotIndex;
        }
        
        public class CupData
        {
            public string Title;
            public string Desc;
            public TrophyData TrophyInfo;
            public int TableTeamCount;
            public int KnockoutTeamCount;
            public StructureType Structure;
            public int TableTeamPlayCount;
            public GeneralReward[] Rewards;
            public CupOpponentData CupOpponentInfo;
            public PrerequisiteData CupPreReq;
            public string CupDifficultyLocKey;
            public string CupColourKey;
            public RewardGeneratorTuningData.RewardClass CupRewardClass;
            public MatchInfoData MatchInfo;
        }
        
        public SetupData Setup;
        public hhDictionary<string, GroupData> Groups;
        public hhDictionary<string, CupData> Cups;

    }
}
