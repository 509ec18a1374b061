/*
 * Defines a player's serialized data (names, cosmetics, role, rank, xp, skills, appearance and
 * growth figures) and the copy logic that gives each clone its own collections. Static player
 * definitions are parsed once from embedded JSON into maps, each with a cached inverse, between
 * player types, roles, team slots and skills. Team and player templates read from JSON become a
 * GameStateData: each lineup entry becomes a PlayerData built by Fusion.CreateRebalancedPlayer and
 * stored under the same key the team lineup lists. Purchase history keeps the items bought and the
 * bonuses redeemed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using dortelor.tech;


namespace ZendaTro
{
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PlayerAppearance
    {
        [JsonProperty]
        public string Model { get; set; }
        public enum SkeletonType { Type1 };
        [JsonProperty]
        public SkeletonType Skeleton { get; set; }

        [JsonProperty]
        public Dictionary<string, string> SocketAssignment = new Dictionary<string, string>();

        /// <summary>
        /// The socket dictionary is copied into a new one, so changing the clone's sockets does not
        /// touch the source. If the source's dictionary is null, the clone keeps the empty
        /// dictionary from the field initializer rather than null.
        /// </summary>
        public PlayerAppearance Clone()
        {
            var retVal = new PlayerAppearance();
            retVal.Model = this.Model;
            retVal.Skeleton = this.Skeleton;

            if (SocketAssignment != null)
            {
                retVal.SocketAssignment = new Dictionary<string, string>(this.SocketAssignment);
            }

            return retVal;
        }
    }

    /// <summary>
    /// Six growth figures compared by value. The copy constructor and == both cover the same six
    /// properties, so a new property has to be added to both.
    /// </summary>
    public class GrowthData
    {
        public GrowthData()
        {
        }

        public GrowthData(GrowthData data)
        {
            this.evolutionBonusHigh = data.evolutionBonusHigh;
            this.evolutionBonusLow = data.evolutionBonusLow;
            this.evolutionPotentialHigh = data.evolutionPotentialHigh;
            this.evolutionPotentialLow = data.evolutionPotentialLow;
            this.totalPotentialSkillGrowth = data.totalPotentialSkillGrowth;
            this.totalStartingSkillPoints = data.totalStartingSkillPoints;
        }

        /// <summary>
        /// Sets only totalPotentialSkillGrowth; the other five stay 0.
        /// </summary>
        public GrowthData(double skillGrowth)
        {
            this.totalPotentialSkillGrowth = skillGrowth;
        }

        public GrowthData Clone()
        {
            var clone = new GrowthData(this);
            return clone;
        }

        /// <summary>
        /// Another GrowthData is compared field by field through ==; any other object falls back to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is GrowthData)
            {
                return this == (GrowthData)obj;
            }
            return base.Equals(obj);
        }

        [JsonProperty]
        public double totalPotentialSkillGrowth { get; internal set; }
        [JsonProperty]
        public double totalStartingSkillPoints { get; internal set; }


        [JsonProperty]
        public double evolutionBonusLow { get; internal set; }
        [JsonProperty]
        public double evolutionBonusHigh { get; internal set; }


        [JsonProperty]
        public double evolutionPotentialLow { get; internal set; }
        [JsonProperty]
        public double evolutionPotentialHigh { get; internal set; }

        /// <summary>
        /// The same reference, including two nulls, is equal, and a single null is unequal.
        /// Otherwise all six doubles must match exactly, so values that differ only by rounding
        /// compare unequal, and a NaN field makes two separate instances unequal.
        /// </summary>
        public static bool operator ==(GrowthData a, GrowthData b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            bool same =
                  a.evolutionBonusHigh == b.evolutionBonusHigh
               && a.evolutionBonusLow == b.evolutionBonusLow
               && a.evolutionPotentialHigh == b.evolutionPotentialHigh
               && a.evolutionPotentialLow == b.evolutionPotentialLow
               && a.totalPotentialSkillGrowth == b.totalPotentialSkillGrowth
               && a.totalStartingSkillPoints == b.totalStartingSkillPoints;

            return same;
        }

        public static bool operator !=(GrowthData a, GrowthData b)
        {
            return !(a == b);
        }

    }

    public class PlayerDataDict : Dictionary<string, PlayerData> { }

    /// <summary>
    /// With OptIn, only JsonProperty members are serialized: the internal skills dictionary is
    /// written, and ro_skills never is.
    /// </summary>
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PlayerData : InventoryItemData
    {
        [JsonProperty]
        public string templateId { get; internal set; }
        [JsonProperty]
        public string teamid { get; internal set; }
        [JsonProperty]
        public string firstName { get; internal set; }
        [JsonProperty]
        public string lastName { get; internal set; }
        [JsonProperty]
        public int number { get; internal set; }

        [JsonProperty]
        public ColorData decalColor { get; internal set; }
        [JsonProperty]
        public ColorData facePaintColor { get; internal set; }

        [JsonProperty]
        public int decalX { get; internal set; }
        [JsonProperty]
        public int decalY { get; internal set; }
        [JsonProperty]
        public Gender gender { get; internal set; }

        [JsonProperty]
        public Country country { get; internal set; }

        [JsonProperty]
        public int cardSet { get; internal set; }

        [JsonProperty]
        public PlayerRole role { get; internal set; }

        [JsonProperty]
        public TeamSlotType teamSlot { get; internal set; }

        [JsonProperty]
        public int pose { get; internal set; }

        [JsonProperty]
        public ItemRank rank { get; internal set; }

        [JsonProperty]
        public eGrowthCurveType levelCurve { get; internal set; }

        [JsonProperty]
        public double xp { get; internal set; }

        /// <summary>
        /// Record of how the player Evolved.
        /// </summary>
        [JsonProperty]
        public Evolution.EvolutionSnapshot evolutionSnapshot { get; internal set; }

        [JsonProperty]
        internal SortedDictionary<SkillTypes, double> skills { get; set; }

        /// <summary>
        /// Each get wraps the current skills dictionary in a new ReadOnlyDictWrapper, and the
        /// setter discards any value.
        /// </summary>
        public ReadOnlyDictWrapper<SkillTypes, double> ro_skills
        {
            get
            {
                return new ReadOnlyDictWrapper<SkillTypes, double>(skills);
            }
            private set { }
        }

        [JsonProperty]
        public SortedDictionary<SkillTypes, double> skillsPercentages { get; internal set; }

        [JsonProperty]
        public PassingCompatibilityTypes passingCompatibilityType { get; internal set; }

        [JsonProperty]
        public EvolutionState evolutionState { get; internal set; }

        [JsonProperty]
        public SpecialAbilityTypes specialAbilityType { get; internal set; }

        [JsonProperty]
        public PlayerAppearance appearance { get; internal set; }

        [JsonProperty]
        public GrowthData growthData { get; internal set; }

        /// <summary>
        /// Only the two name fields are checked; any other field can hold anything and still pass.
        /// </summary>
        public bool Validate()
        {
            if (firstName == null || lastName == null)
                return false;



            return true;
        }

        /// <summary>
        /// skills and skillsPercentages are left null here. appearance and growthData start empty,
        /// and teamSlot and role start at None.
        /// </summary>
        public PlayerData() : base(InventoryItemType.Player)
        {
            this.appearance = new PlayerAppearance();
            this.growthData = new GrowthData();
            this.teamSlot = TeamSlotType.None;
            this.role = PlayerRole.None;
        }

        /// <summary>
        /// appearance and growthData are cloned, so the source must have both non-null or this
        /// throws a NullReferenceException. The two skill dictionaries are copied entry by entry
        /// into new SortedDictionaries, and a null source gives an empty one. The other fields are
        /// assigned as they are; cardSet, evolutionSnapshot and the base _id are not set here.
        /// </summary>
        public PlayerData(PlayerData data) : base(InventoryItemType.Player)
        {
            this.appearance = data.appearance.Clone();
            this.growthData = data.growthData.Clone();

            this.skills = new SortedDictionary<SkillTypes, double>();
            if (data.skills != null)
            {
                foreach (var kvp in data.skills)
                {
                    this.skills.Add(kvp.Key, kvp.Value);
                }
            }

            this.skillsPercentages = new SortedDictionary<SkillTypes, double>();
            if (data.skillsPercentages != null)
            {
                foreach (var kvp in data.skillsPercentages)
                {
                    this.skillsPercentages.Add(kvp.Key, kvp.Value);
                }
            }

            levelCurve = data.levelCurve;
            this.templateId = data.templateId;
            this.teamid = data.teamid;
            this.firstName = data.firstName;
            this.lastName = data.lastName;
            this.number = data.number;

            this.decalColor = data.decalColor;
            this.facePaintColor = data.facePaintColor;

            this.decalX = data.decalX;
            this.decalY = data.decalY;

            this.gender = data.gender;

            this.country = data.country;

            this.role = data.role;
            this.rank = data.rank;
            this.pose = data.pose;

            this.xp = data.xp;
            this.teamSlot = data.teamSlot;
            this.evolutionState = data.evolutionState;
            this.passingCompatibilityType = data.passingCompatibilityType;
            this.specialAbilityType = data.specialAbilityType;
        }

        /// <summary>
        /// Builds a minimal player: growthData has totalPotentialSkillGrowth 1.0, both skill
        /// dictionaries hold a single Agility entry of 10, and role defaults to MID.
        /// </summary>
        public PlayerData(string id, ItemRank rank, double xp, PlayerRole role = PlayerRole.MID) : base(InventoryItemType.Player)
        {
            _id = id;

            this.rank = rank;
            this.role = role;
            this.xp = xp;
            this.appearance = new PlayerAppearance();
            this.growthData = new GrowthData(1.0d);

            this.skills = new SortedDictionary<SkillTypes, double> {
                { SkillTypes.Agility, 10 },

            };
            this.skillsPercentages = new SortedDictionary<SkillTypes, double> {
                { SkillTypes.Agility, 10 },

            };
        }

        /// <summary>
        /// Returns a copy made by the copy constructor, with the same fields left unset.
        /// </summary>
        public PlayerData Clone()
        {
            var clone = new PlayerData(this);

            return clone;
        }

    }

    public static class PlayerDefsExtensions
    {
        /// <summary>
        /// Both Invalid and None count as having no ability.
        /// </summary>
        public static bool IsValid(this SpecialAbilityTypes t)
        {
            return t != SpecialAbilityTypes.Invalid && t != SpecialAbilityTypes.None;  
        }
    }

    public class PlayerDefsData
    {
        public MappingsObject Mappings;
    
        public class MappingsObject
        {
            /// <summary>
            /// A one-to-many map with a lazily built inverse. Reverse is computed on first access
            /// and then cached, so entries added or removed afterwards do not show in it.
            /// </summary>
            public class Mapper<K, V> : Dictionary<K, List<V>>
            {
                private Dictionary<V, List<K>> _reverse;

                /// <summary>
                /// Each value in each list becomes a key whose list gathers every forward key that
                /// contains it. Example: MID to [M1, M2] and DEF to [D] give M1 to [MID], M2 to
                /// [MID] and D to [DEF]. A value listed twice under one key adds that key twice.
                /// </summary>
                private Dictionary<T, List<F>> ReverseMapping<F, T>(Dictionary<F, List<T>> from)
                {
                    var to = new Dictionary<T, List<F>>();
                    foreach (var kv in from)
                    {
                        foreach (var v in kv.Value)
                        {
                            // add to v to new key
                            if (!to.ContainsKey(v)) to[v] = new List<F>();
                            to[v].Add(kv.Key);
                        }
                    }

                    return to;
                }

                public Dictionary<V, List<K>> Reverse
                {
                    get
                    {
                        if (_reverse == null)
                        {
                            _reverse = ReverseMapping(this);
                        }
                        return _reverse;
                    }
                }
            }

            /// <summary>
            /// These maps are filled from the embedded JSON by PlayerDefs. For instance,
            /// TeamSlotToPlayerType.Reverse maps Fielder to the slots F, M2, M1 and D, and Keeper
            /// to K.
            /// </summary>
            public Mapper<PlayerType, SkillTypes> PlayerTypeToSkill;
            public Mapper<PlayerRole, TeamSlotType> PlayerRoleToTeamSlot;
            public Mapper<TeamSlotType, PlayerType> TeamSlotToPlayerType;
            public Mapper<PlayerRole, PlayerType> PlayerRoleToPlayerType;
        }
        
    }

    /// <summary>
    /// PlayerDefs - do not use this. Use the Defs object instead.
    /// </summary>
    public static class PlayerDefs
    {
        /// <summary>
        /// The cached parsed definitions; while this is null, the next read of data parses the
        /// embedded JSON.
        /// </summary>
        private static PlayerDefsData _data;

        /// <summary>
        /// The JSON uses single quotes, which Json.NET accepts. Its keys and list entries are enum
        /// member names that must parse as PlayerType, PlayerRole, TeamSlotType and SkillTypes.
        /// </summary>
        private static string playerDefsJson = @"{
            	'Data':
            	{
            		'Mappings':
            		{
            			'PlayerTypeToSkill': 
            			{
            				'Keeper': [ 'Speed', 'Power', 'Vision', 'Awareness', 'Agility'],
            				'Fielder': [ 'Speed', 'Power', 'Vision', 'Awareness', 'Agility']
            			},
            			'PlayerRoleToTeamSlot': 
            			{
            				'KPR': [ 'K' ],
            				'DEF': [ 'D'],
            				'MID': [ 'M1', 'M2' ],
            				'FWD': [ 'F' ]
            			},
            			'TeamSlotToPlayerType': 
            			{
            				'F': ['Fielder'],
            				'M2': ['Fielder'],
            				'M1': ['Fielder'],
            				'D': ['Fielder'],
            				'K': ['Keeper']
            			},
            			'PlayerRoleToPlayerType': 
            			{
            				'KPR': ['Keeper'],
            				'DEF': ['Fielder'],
            				'MID': ['Fielder'],
            				'FWD': ['Fielder']
            			}
            		}
            	}
            }";

        /// <summary>
        /// Reads through data, so the first access triggers parsing; the setter discards any value.
        /// </summary>
        public static PlayerDefsData.MappingsObject Mappings
        {
            get { return data.Mappings; }
            private set { }
        }

        /// <summary>
        /// The JSON's top object is read as a DBDoc wrapper, and only its Data part is kept.
        /// Assigning data replaces the cached definitions, and assigning null makes the next read
        /// parse the embedded JSON again.
        /// </summary>
        public static PlayerDefsData data
        {
            get
            {
                if (_data == null)
                {
                    _data = JsonConvert.DeserializeObject<DBDoc<PlayerDefsData>>(playerDefsJson).Data;
                }

                return _data;
            }
            set
            {
                _data = value;
            }
        }
    }

    /// <summary>
    /// The private fields are filled only by deserialization, through their JsonProperty
    /// attributes.
    /// </summary>
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PlayerTemplate
    {
        [JsonProperty]
        private string templateId;
        [JsonProperty]
        private TeamSlotType teamSlot;
        [JsonProperty]
        private double xp;
        [JsonProperty]
        private Evolution.EvolutionSnapshot evolutionSnapshot;

        public PlayerTemplate() { } // for Deserializing
        /// <summary>
        /// The factory builds the player from the template id, xp and evolution snapshot. teamid
        /// and teamSlot are then overwritten with the caller's team and the template's slot,
        /// whatever the factory set.
        /// </summary>
        public PlayerData CreatePlayerData(ITuningData tuning, string teamid)
        {
            var playerData = Fusion.CreateRebalancedPlayer(tuning, this.templateId, this.xp, this.evolutionSnapshot);
            playerData.teamid = teamid;
            playerData.teamSlot = this.teamSlot;
            return playerData;
        }

    }

    /// <summary>
    /// lineup has no initializer, so a template read without a lineup throws a
    /// NullReferenceException when it is turned into a team.
    /// </summary>
    public class TeamTemplate
    {
        [JsonProperty]
        private string paletteId;
        [JsonProperty]
        private string textureId;
        [JsonProperty]
        private string _id;
        [JsonProperty]
        private string name;
        [JsonProperty]
        private hhDictionary<string, PlayerTemplate> lineup;
        [JsonProperty]
        private SeasonRecord record = new SeasonRecord();

        public TeamTemplate() { } // for Deserializing

        /// <summary>
        /// shortName is fixed to "N/A". record is assigned by reference, so the team and the
        /// template share one SeasonRecord, and a result added to either shows in both.
        /// </summary>
        private TeamData CreateTeamData()
        {
            var team = TeamData.Create();
            team.name = this.name;
            team.shortName = "N/A";
            team.paletteId = this.paletteId;
            team.textureId = this.textureId;
            team._id = this._id;
            team.record = this.record;

            foreach (var k in this.lineup.Keys)
            {
                team.lineup.players.Add(k);
            }
            return team;
        }
        /// <summary>
        /// The game state takes the team's _id. Each lineup entry's player is created with that id
        /// and stored under the key the team lineup lists, so players and lineup stay aligned.
        /// </summary>
        public GameStateData CreateGameState(ITuningData tuning)
        {
            var gameState = GameStateData.CreateEmpty();
            gameState.team = this.CreateTeamData();
            gameState._id = gameState.team._id;
            foreach (var item in this.lineup)
            {
                var playerData = item.Value.CreatePlayerData(tuning, gameState.team._id);
                gameState.players[item.Key] = playerData;
            }
            return gameState;
        }
    }

    /// <summary>
    /// Track purchased items
    /// </summary>
    [JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PurchaseHistoryData : Document
    {
        [JsonProperty]
        public SortedDictionary<string, List<string>> purchaseRecords = new SortedDictionary<string, List<string>>();

        [JsonProperty]
        public SortedDictionary<string, int> purchaseBonusesRedeemed = new SortedDictionary<string, int>();


        /// <summary>
        /// Returns true as soon as any item key exists, even if its list is empty; redeemed bonuses
        /// do not count.
        /// </summary>
        public bool HasPurchased()
        {
            return purchaseRecords.Count > 0;
        }

    }
}
