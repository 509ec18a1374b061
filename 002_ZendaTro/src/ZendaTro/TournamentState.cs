/*
 * Keeps per-tournament state. TournamentState holds the instance schedule, a stat tracker,
 * achievement progress, points and a finalize time. PostMatchUpdate adds points for a match and
 * claims any unlocked progression rewards. Wins, losses and goals are not stored separately but
 * read on demand from an AchievementStatTracker under the "Record" key through
 * AchievementTrackerBackedRecord. Finished states are copied by a JSON round trip into
 * TournamentArchiveState and kept in TournamentArchive by UID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    /// <summary>
    /// Each property queries the tracker on every read, so the values follow the tracker's current
    /// counts.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AchievementTrackerBackedRecord : ISeasonRecord
    {
        AchievementStatTracker tracker;
        public AchievementTrackerBackedRecord(AchievementStatTracker tracker)
        {
            this.tracker = tracker;
        }
        public int Wins { get { return tracker.GetValue(AchievementStat.W, "Record"); } }
        public int Losses { get { return tracker.GetValue(AchievementStat.L, "Record"); } }
        public int Draws { get { return tracker.GetValue(AchievementStat.D, "Record"); } }
        public int GoalsConceded { get { return tracker.GetValue(AchievementStat.GA, "Record"); } }
        public int GoalsScored { get { return tracker.GetValue(AchievementStat.GF, "Record"); } }
        public int GamesPlayed { get { return tracker.GetValue(AchievementStat.GP, "Record"); } }
        /// <summary>
        /// Converts the MatchResult to its stat through ToAchievementStat before reading it.
        /// </summary>
        public int this[MatchResult result] { get { return tracker.GetValue(result.ToAchievementStat(), "Record"); } }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentArchive
    {
        [JsonProperty]
        hhDictionary<string, TournamentArchiveState> tournaments = new hhDictionary<string, TournamentArchiveState>();
        /// <summary>
        /// Stores a detached clone keyed by the state's UID, so later changes to the live state do
        /// not reach the archive.
        /// </summary>
        public void Add(ITournamentState state)
        {
            tournaments.Add(state.UID, TournamentArchiveState.Clone(state));
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentArchiveState : ITournamentState
    {
        AchievementTrackerBackedRecord _record = null;
        /// <summary>
        /// Created on first read and then cached, wrapping whichever StatTracker is set at that
        /// moment; assigning a new StatTracker afterward leaves record reading the old one.
        /// </summary>
        public ISeasonRecord record
        {
            get
            {
                if (_record == null)
                {
                    _record = new AchievementTrackerBackedRecord(StatTracker);
                }
                return _record;
            }
        }

        /// <summary>
        /// The private setters are filled during Clone's deserialization, because Json.NET sets
        /// non-public setters marked with JsonProperty.
        /// </summary>
        [JsonProperty]
        public string UID { get; private set; }
        [JsonProperty]
        public SportsTimeTicks StartTimeTicks { get; private set; }
        [JsonProperty]
        public int Points { get; private set; }
        [JsonProperty]
        public TuningSignature tuningSignature { get; private set; }
        [JsonProperty]
        public AchievementStatTracker StatTracker;

        /// <summary>
        /// Writes the source with the writer settings and reads it back as this type, so only JSON
        /// members present on both shapes carry over. For a TournamentState the getter-only UID is
        /// written and restored here. TournamentInstanceData has no matching member in this type,
        /// and TournamentSnapshotData, which is not marked for JSON, is not carried over.
        /// </summary>
        public static TournamentArchiveState Clone(ITournamentState state)
        {
            var serialized = JsonConvert.SerializeObject(state, Formatting.None, SerializerSettings.WriterSettings);
            var deserialize = JsonConvert.DeserializeObject<TournamentArchiveState>(serialized, SerializerSettings.ReaderSettings);
            return deserialize;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentState : Document, ITournamentState
    {
        /// <summary>
        /// Not serialized; the TournamentStates indexer fills it from the stored snapshot when it
        /// is null, so a state should be fetched through that indexer before PostMatchUpdate or
        /// GetPointsForResult use it.
        /// </summary>
        public TournamentSnapshotData TournamentSnapshotData;
        [JsonProperty]
        public TournamentStartData TournamentInstanceData;
        [JsonProperty]
        public AchievementStatTracker StatTracker;
        [JsonProperty]
        public AchievementState AchievementState;
        /// <summary>
        /// Absolute end of the finalizing phase that GetActiveState compares against after the
        /// instance EndTime.
        /// </summary>
        [JsonProperty]
        public SportsTimeTicks FinalizeSpanTicks;

        /// <summary>
        /// Creates the tracker and achievement state so record and PostMatchUpdate have objects to
        /// work with on a new state.
        /// </summary>
        public TournamentState()
        {
            StatTracker = new AchievementStatTracker();
            AchievementState = new AchievementState();
        }
        
        AchievementTrackerBackedRecord _record = null;
        public ISeasonRecord record
        {
            get
            {
                if (_record == null)
                {
                    _record = new AchievementTrackerBackedRecord(StatTracker);
                }
                return _record;
            }
        }
        /// <summary>
        /// Read through TournamentInstanceData, so it needs that set; being getter-only, it is
        /// written to JSON but not read back into this type.
        /// </summary>
        [JsonProperty]
        public string UID { get { return TournamentInstanceData.UID;  } }
        [JsonProperty]
        public int Points { get; set; }
        [JsonProperty]
        public TuningSignature tuningSignature { get; set; }

        /// <summary>
        /// Adds the match points first, then, only when the snapshot has progression rewards,
        /// updates achievements from this state's own StatTracker and claims what unlocked. Points
        /// come from the stats argument, which need not be StatTracker. Without progression rewards
        /// the returned list is empty.
        /// </summary>
        internal List<GeneralReward> PostMatchUpdate(ApiParams apiParams, GameStateData gs, AchievementStatTracker stats, MatchResult matchResult)
        {
            var rewards = new List<GeneralReward>();

            this.Points += GetPointsForResult(apiParams, stats, matchResult);

            if(this.TournamentSnapshotData.ProgressionRewards != null)
            {
                var unlockedAchievements = AchievementState.UpdateAchievements(this.StatTracker, this.TournamentSnapshotData.ProgressionRewards);
                rewards = AchievementState.ClaimPendingReward(apiParams, gs, unlockedAchievements);
            }

            return rewards;
        }

        /// <summary>
        /// Bounds are checked in order, each exclusive at its upper end. Example: start 10:00,
        /// one-hour duration, finalize 12:00 gives Started at 10:59, Finalizing at exactly 11:00,
        /// Completed at 12:00. A FinalizeSpanTicks at or before EndTime skips Finalizing.
        /// </summary>
        public ActiveTournamentState GetActiveState(System.DateTime now)
        {
            if (now < this.TournamentInstanceData.StartTime)
                return ActiveTournamentState.NotStarted;
            if (now < this.TournamentInstanceData.EndTime)
                return ActiveTournamentState.Started;
            if (now < this.FinalizeSpanTicks.DateTime)
                return ActiveTournamentState.Finalizing;
            return ActiveTournamentState.Completed;
        }

        /// <summary>
        /// Uses the point map named by the snapshot. GoalDifferential maps key on scored minus
        /// conceded as a string and add CleanSheetBonus when nothing was conceded; for example 3
        /// scored and 1 conceded looks up "2". MatchResult maps key on the result's enum name.
        /// </summary>
        internal int GetPointsForResult(ApiParams apiParams, AchievementStatTracker stats, MatchResult matchResult)
        {
            var rec = new AchievementTrackerBackedRecord(stats);
            var data = this.TournamentSnapshotData;
            var pm = apiParams.tuning.tournament.PointMapDict[data.PointMap];
            int points = 0;
            if (pm.MapType == TournamentPointMap.Type.GoalDifferential)
            {
                var goalDiff = rec.GoalsScored - rec.GoalsConceded;
                points = pm.Map[goalDiff.ToString()];
                if (rec.GoalsConceded == 0)
                    points += pm.CleanSheetBonus;
            }
            else if (pm.MapType == TournamentPointMap.Type.MatchResult)
            {
                points = pm.Map[matchResult.ToString()];
            }
            else
            {
                throw new InvalidTransformationException("Invalid TournamentPointMap Type:" + pm.MapType.ToString());
            }
            return points;
        }
    }
}
