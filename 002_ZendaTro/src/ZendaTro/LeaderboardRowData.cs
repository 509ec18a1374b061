/*
 * One leaderboard entry read from JSON, whose record view is built lazily from the achievement
 * tracker and then cached.
 */
using Newtonsoft.Json;

namespace ZendaTro {
    [JsonObject(MemberSerialization.OptIn)]
    public class LeaderboardRowData {
        [JsonProperty] public string _id;
        [JsonProperty] public string name;
        [JsonProperty] public AchievementStatTracker tracker;
        [JsonProperty] public double score;

        private AchievementTrackerBackedRecord _record;
        /// <summary>
        /// Built on first access from the tracker held at that moment and reused afterwards; it is
        /// not serialized.
        /// </summary>
        public ISeasonRecord record {
            get {
                if (_record == null) {
                    _record = new AchievementTrackerBackedRecord (tracker);
                }
                return _record;
            }
        }

    }
}
