/*
 * Stores active TournamentState objects and their tuning snapshots in two dictionaries under the
 * same key, plus an archive for finished states. Add and Archive change both dictionaries
 * together. The indexer reattaches the snapshot to a state whose unserialized
 * TournamentSnapshotData is null, so states should be read through it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentStates : Document
    {
        [JsonProperty]
        hhDictionary<string, TournamentSnapshotData> tournamentTuningSnapshots = new hhDictionary<string, TournamentSnapshotData>();
        [JsonProperty]
        hhDictionary<string, TournamentState> tournaments = new hhDictionary<string, TournamentState>();
        [JsonProperty]
        TournamentArchive archive = new TournamentArchive();

        public bool ContainsKey(string key)
        {
            return tournaments.ContainsKey(key);
        }

        public void Add(string key, TournamentState s, TournamentSnapshotData d)
        {
            tournaments.Add(key, s);
            tournamentTuningSnapshots.Add(key, d);
        }

        /// <summary>
        /// Clones the state into the archive before removing the key from both dictionaries; the
        /// key must exist in tournaments.
        /// </summary>
        public void Archive(string key)
        {
            var state = tournaments[key];
            archive.Add(state);
            tournaments.Remove(key);
            tournamentTuningSnapshots.Remove(key);
        }

        public TournamentState this[string tournamentKey]
        {
            get
            {
                var ts = tournaments[tournamentKey];
                if (ts.TournamentSnapshotData == null)
                {
                    // #1 TournamentState is persisted in StateInformation, so this is the process that loads
                    // the 'TournamentSnapshotData' tuning back to TournamentState
                    ts.TournamentSnapshotData = tournamentTuningSnapshots[tournamentKey];
                }
                return ts;
            }
        }

        /// <summary>
        /// Returns the live key collection of the dictionary, so calling Archive inside a foreach
        /// over it throws InvalidOperationException.
        /// </summary>
        public Dictionary<string, TournamentState>.KeyCollection GetKeys()
        {
            return tournaments.Keys;
        }
    }
}
