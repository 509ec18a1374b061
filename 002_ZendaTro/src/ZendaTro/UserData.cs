/*
 * Defines the persisted user document and a string-keyed collection of such documents. Only
 * members marked JsonProperty are serialized, which includes the private energy dictionary.
 * CreateEmpty produces a fresh record with empty items, new currency data and zeroed counters.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
	public class UserDataDict : Dictionary<string, UserData> {};
}

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UserData : Document
    {
        [JsonProperty]
        SortedDictionary<EnergyType, EnergyData> _energy;

        [JsonProperty]
        public string teamid
        {
            get;
            internal set;
        }
        [JsonProperty]
        public string privateCode
        {
            get;
            set;
        }
        [JsonProperty]
        public List<string> items
        {
            get;
            internal set;
        }
        [JsonProperty]
        public CurrencyData currency
        {
            get;
            internal set;
        }

        /// <summary>
        /// Fetches or creates the entry for type, then stamps type onto it, so after this call the
        /// entry's own type matches its key.
        /// </summary>
        public EnergyData GetEnergyByType( EnergyType type )
        {
            EnergyData data = _energy.getOrCreate(type);
            data.type = type;
            return data;
        }

        /// <summary>
        /// Shortcut to the GameEnergy entry. It is not marked JsonProperty, so it is serialized
        /// only as part of _energy.
        /// </summary>
        public EnergyData energy
        {
            get { return _energy.getOrCreate(EnergyType.GameEnergy); }
            internal set { _energy[EnergyType.GameEnergy] = value; }
        }
        [JsonProperty]
        public int sessionNumber
        {
            get;
            internal set;
        }
        [JsonProperty]
        public long InstallDate
        {
            get;
            internal set;
        }
        [JsonProperty]
        public string lastVersionSeen
        {
            get;
            internal set;
        }
        [JsonProperty]
        public int gamesStarted
        {
            get;
            internal set;
        }

        /// <summary>
        /// Only the energy dictionary is created here; items and currency stay null until
        /// CreateEmpty or deserialization fills them.
        /// </summary>
        public UserData()
        {
            _energy = new SortedDictionary<EnergyType, EnergyData>();
        }

        public static UserData CreateEmpty(bool useTest=false)
        {
            UserData self = new UserData();
            self.items = new List<string>();
            self.currency = new CurrencyData();
            self.sessionNumber = 0;
            // With useTest, InstallDate takes the local clock's DateTime ticks (100-nanosecond
            // units) instead of ServerTime.
            if( useTest )
                self.InstallDate = DateTime.UtcNow.Ticks;
            else
                self.InstallDate = ZendaTro.ServerTime.UtcNowTicks;
            self.gamesStarted = 0;
            return self;
        }

    }
}
