using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using dortelor.tech;
using ZendaTro.RandomExtensions;




namespace ZendaTro
{
    /// <summary>
    /// Schedule of one tournament. For recurring entries, GetTournamentFilter returns copies with
    /// StartTime moved to the current instance and with UID and Name filled in.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentStartData
    {
        [JsonProperty] public DateTime StartTime;
        [JsonProperty] public DateTime ForceEndTime;
        [JsonProperty] public TimeSpan Duration;
        [JsonProperty] public TimeSpan Repeat;
        [JsonProperty] public TournamentScheduleType Type;

        [JsonProperty] public string UID;
        [JsonProperty] public string Name;

        public TournamentStartData()
        {
        }

        public TournamentStartData(DateTime startTime, TimeSpan duration, TournamentScheduleType type)
        {
            StartTime = startTime;
            Duration = duration;
            Type = type;
        }

        public TimeSpan TimeToStart { get { return StartTime - ServerTime.UtcNow; } }
        public TimeSpan TimeRemaining { get { return StartTime + Duration - ServerTime.UtcNow; } }
        public DateTime EndTime { get { return StartTime + Duration; } }
        public bool Current { get { return TimeRemaining > TimeSpan.FromTicks(0); } }
        /// <summary>
        /// True only when UID is neither null nor empty.
        /// </summary>
        public bool IsValid { get { return !String.IsNullOrEmpty(UID); } }

        /// <summary>
        /// Returns copies of the schedules whose instance passes activeFilterFn and starts no later
        /// than currentTime + startTimeWindow; breakOnTrue returning true stops after that entry is
        /// added.
        /// </summary>
        public static List<TournamentStartData> GetTournamentFilter(DateTime currentTime, TimeSpan startTimeWindow, hhDictionary<string, TournamentData> tournaments, Func<DateTime, TimeSpan, bool> activeFilterFn, Func<DateTime, TournamentStartData, bool> breakOnTrue)
        {
            // all cached upcoming/active tournament instances that match criteria
            var x = new List<TournamentStartData>();

            foreach (var entry in tournaments)
            {
                var currentEntry = entry.Value.Schedule;
                var instanceTime = currentEntry.StartTime;
                var instanceDuration = currentEntry.Duration;
                int repeats = 0; // this tournament has repeated x times since its scheduled start

                if (currentEntry.Type == TournamentScheduleType.Recurring)
                {
                    // where we repeat at the end of duration, or for each time a timespan repeats
                    // we lookup tournament count by using our tournament instance times                    
                    if (currentEntry.ForceEndTime > currentEntry.StartTime && currentEntry.ForceEndTime <= currentTime)
                    {
                        // this tournament has been disabled
                        continue;
                    }

                    // Instances recur every Repeat when it is set, else back to back every
                    // Duration.
                    instanceDuration = currentEntry.Repeat != TimeSpan.Zero ? currentEntry.Repeat : currentEntry.Duration;

                    repeats = SportsTime.GetTimeSpansSince(currentEntry.StartTime, currentTime, instanceDuration);
                    instanceTime = currentEntry.StartTime + new TimeSpan(instanceDuration.Ticks * repeats);

                    // Moves to the next instance when currentTime is already past the end of the
                    // computed one.
                    if (currentTime > instanceTime + instanceDuration)
                    {
                        instanceTime += instanceDuration;
                    }
                }

                if(instanceTime > currentTime + startTimeWindow)
                {
                    continue;
                }

                if (!activeFilterFn(instanceTime, currentEntry.Duration))
                    continue;

                // Copies the schedule so setting the instance fields leaves the stored tuning
                // unchanged.
                var entryCachedCopy = DeepCopy.Copy(currentEntry);
                x.Add(entryCachedCopy);

                entryCachedCopy.Name = entry.Key;
                entryCachedCopy.StartTime = instanceTime;
                // The UID encodes the name, type, base start, duration, period and repeat count,
                // so each recurrence gets a distinct key.
                entryCachedCopy.UID = String.Format("Tournament_{0}.{1}_{2}_{3}_{4}_{5}", entryCachedCopy.Name,
                        currentEntry.Type.ToString(),
                        currentEntry.StartTime.ToString("yyyy-MM-ddTHH:mm"),
                        (int)currentEntry.Duration.TotalSeconds,
                        (int)instanceDuration.TotalSeconds,
                        repeats);
                
                // only append one tournament
                if (breakOnTrue(instanceTime, currentEntry))
                {
                    break; 
                }
            }
            return x;
        }

        /// <summary>
        /// Returns null when no instance of Schedule is active at currentTime.
        /// </summary>
        public static string CreateTournamentUID(string Name, TournamentData Schedule, DateTime currentTime)
        {   
            var tournament = CreateTournamentInstance(Name, Schedule, currentTime, default(TimeSpan) /* no time window, we need it to currently be active*/);
            return tournament == null ? null : tournament.UID;
        }

        internal static TournamentStartData CreateTournamentInstance(string Name, TournamentData Schedule, DateTime currentTime, TimeSpan startTimeWindow)
        {
            var cacheTime = currentTime;
            var cacheTimeWindow = startTimeWindow;
            var currentScheduledTournaments = GetTournamentFilter(cacheTime, cacheTimeWindow, 
                new hhDictionary<string, TournamentData>() { { Name, Schedule } },
                (start, duration) => SportsTime.IsTimeBetween(currentTime, start, duration),
                (start, t) => true);

            return currentScheduledTournaments.FirstOrDefault();
        }

        /// <summary>
        /// Active tuning instances are returned first, followed by instances kept in game states
        /// whose key matches no active instance name.
        /// </summary>
        public static List<TournamentStartData> GetCurrentTournaments(hhDictionary<string, TournamentData> Schedule, DateTime currentTime, TimeSpan startTimeWindow, TournamentStates tournamentGameStates)
        {
            var activeTournaments = GetTournamentFilter(currentTime, startTimeWindow, 
                Schedule,
                (start, duration) => SportsTime.IsTimeBetween(currentTime, start, duration),
                (start, t) => false);

            var activeStateTournaments = new List<TournamentStartData>();
            foreach (var uid in tournamentGameStates.GetKeys())
            {
                // don't create duplicate entry with start time from a tournamentstate if we already have active(based off tuning) tournments because tuning instance time overrides
                // this is important since we use lastest tournament instance time to assess what tourament instance we are getting info from.  also since we cache using game states,
                // the old state start time is maintained so we need to use a more up to date one
                var overrideExternal = false;
                foreach (var x in activeTournaments)
                {
                    overrideExternal = uid == x.Name;
                    if (overrideExternal)
                        break;
                }

                if (overrideExternal)
                    continue;

                var data = tournamentGameStates[uid].TournamentInstanceData;
                activeStateTournaments.Add(data);
            }

            activeTournaments.AddRange(activeStateTournaments);
            return activeTournaments;
        }
        public static List<TournamentStartData> GetUpcomingTournaments(hhDictionary<string, TournamentData> Schedule, DateTime currentTime, TimeSpan startTimeWindow)
        {
            var upcoming = GetTournamentFilter(currentTime, startTimeWindow,
                 Schedule,
                 (start, duration) => !SportsTime.IsTimeBetween(currentTime, start, duration) && SportsTime.IsTimeBefore(currentTime, start),
                 (start, t) => false);
            return upcoming;
        }
    }
}
