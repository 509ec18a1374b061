/*
 * Holds one team's persisted data: names, texture and palette ids, lineup, card inventory, season
 * records, matchmaking results and per-category daily trophy records. The constructor creates
 * every collection and record, so a new team starts with empty, non-null containers. TeamDataDict
 * maps string keys to teams.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace ZendaTro
{
    public class TeamDataDict : System.Collections.Generic.Dictionary<string, TeamData>
    {
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TeamData : Document
    {
        [JsonProperty]
        public System.String name { get; internal set; }
        [JsonProperty]
        public System.String shortName { get; internal set; }
        [JsonProperty]
        public PlayerLineup lineup { get; internal set; }
        [JsonProperty]
        public string textureId { get; internal set; }
        [JsonProperty]
        public string paletteId { get; internal set; }
        [JsonProperty]
        public CardInventory inventory { get; internal set; }
        [JsonProperty]
        public SeasonRecord record;
        [JsonProperty]
        public SeasonRecord recentRecord;
        [JsonProperty]
        public System.Collections.Generic.List<MatchResult> matchmakingRecord;
        [JsonProperty]
        public int numPostMatchRewardsGranted;
        [JsonProperty]
        public System.Collections.Generic.Dictionary<DailyTrophyType, SeasonRecord> dailyTrophyAlltime;

        public TeamData()
        {
            this.lineup = new PlayerLineup();
            this.inventory = new CardInventory();
            this.record = new SeasonRecord();
            this.recentRecord = new SeasonRecord();
            this.matchmakingRecord = new System.Collections.Generic.List<MatchResult>();
            this.numPostMatchRewardsGranted = 0;

            // always have at least an initial sr and player sr
            this.dailyTrophyAlltime = new System.Collections.Generic.Dictionary<DailyTrophyType, SeasonRecord>();
            // Creates entries from DailyAll up to but not including Count, so any DailyTrophyType
            // values below DailyAll are not created here.
            for (int i = (int)DailyTrophyType.DailyAll; i < (int)DailyTrophyType.Count; ++i)
            {
                this.dailyTrophyAlltime.getOrCreate((DailyTrophyType)i);
            }
        }
        public static TeamData Create()
        {
            var td = new TeamData();
            return td;
        }
        /// <summary>
        /// Builds a fresh SeasonRecord on every read and Adds each category's record into it, so
        /// the total is recomputed each time rather than stored.
        /// </summary>
        public SeasonRecord dailyTrophyAlltimeSum
        {
            get
            {
                var sr = new SeasonRecord();
                foreach (var kvp in dailyTrophyAlltime)
                {
                    sr.Add(kvp.Value);
                }
                return sr;
            }
        }    
    }

   
}
