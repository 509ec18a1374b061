/*
 * Defines the JSON shape of achievement tuning. Each AchievementReward carries a stat, an
 * arbitrary data token, an optional reward, a description and a dot-separated category.
 * AchievementTuningData maps string keys to those rewards. Both classes opt in to member
 * serialization, so only members marked JsonProperty are read or written.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using dortelor.tech;

namespace ZendaTro
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AchievementReward
    {
        [JsonProperty(Required = Required.Always)]
        public AchievementStat Stat;
		[JsonProperty(Required = Required.Always)]
		public JToken Data;
        [JsonProperty]
        public GeneralReward Reward;
        [JsonProperty(Required = Required.Always)]
        public string Description;
		string[] _CategoryList;
		string _Category;
		public string[] CategoryList
		{
			get { return _CategoryList; }
            private set { _CategoryList = value; }
		}

        /// <summary>
        /// This property is private but still bound by the serializer because it carries
        /// JsonProperty. The setter rejects null and splits the value on '.', so "a.b.c" yields a
        /// CategoryList of three elements and a value with no dot yields one.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                if (value == null)
                    throw new Exception("AchievementReward.Category must not be null");

                _Category = value;
                _CategoryList = _Category.Split(".".ToCharArray());

                if (_CategoryList.Length == 0)
                    throw new Exception("AchievementReward.Category must be at least 1 element long.");
            }
        }

    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AchievementTuningData
    {
        [JsonProperty]
        hhDictionary<string, AchievementReward> achievements;
        public hhDictionary<string, AchievementReward> Achievements
        {
            get { return achievements; }
        }
        [JsonProperty]
        List<string> display;

        public AchievementTuningData() { }

        public AchievementTuningData( hhDictionary<string,AchievementReward> achievements )
        {
            this.achievements = achievements;
        }
    }
}
