/*
 * Carries matchup tuning and its JSON conversion. Level buckets turn a difficulty difference into
 * a DifficultyLevel, alongside experience per moment for each player type and the chance and
 * weighted distribution of moment rewards. MatchupInfoTunablesConverter routes Json.NET reads and
 * writes of the type to the static ReadJson and WriteJson, which handle the four properties by
 * name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
	[JsonConverter(typeof(MatchupInfoTunablesConverter))]
	public class MatchupInfoTunables
	{
		public List<int> LevelBucketsRange;

		public PlayerTypesDict<SortedDictionary<string, int>> xpForMoments;

		public float momentRewardChance;

		public SortedDictionary<string, int> momentRewardDistribution;

		/// <summary>
		/// Starts at VERY_HARD and moves one enum step toward VERY_EASY for every bucket value that
		/// difficultyDifference exceeds, then clamps at VERY_EASY. With buckets [-10, 0, 10], a
		/// difference of 5 exceeds two values and lands two steps from VERY_HARD. Every bucket is
		/// checked, so unsorted buckets give the same count. An empty list returns VERY_HARD.
		/// </summary>
		public static DifficultyLevel GetLevelFromDifficultyBuckets( List<int> levelBucketsRange, int difficultyDifference )
		{
			DifficultyLevel level = DifficultyLevel.VERY_HARD;
			// Start iterating through the buckets, from the easiest.
			for( int i=0; i < levelBucketsRange.Count; ++i ) {
				if( difficultyDifference > levelBucketsRange[ i ] ) {
					level -= 1;
				}
			}
			
			if( level <= DifficultyLevel.VERY_EASY ) {
				level = DifficultyLevel.VERY_EASY;
			}
			return level;
		}

        public static MatchupInfoTunables ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var temp = new MatchupInfoTunables();

			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "LevelBucketsRange":
							temp.LevelBucketsRange = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer);
							break;
						case "xpForMoments":
							// xpForMoments needs a reader for its values, so this delegate wraps
							// the string-to-int SortedDictionary reader and is passed to
							// PlayerTypesDict.ReadJson.
							var func = new JsonDeserializer.InstantiateMethod((r, o, e, s) => JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>(r, o, e, s));
							temp.xpForMoments = PlayerTypesDict<SortedDictionary<string, int>>.ReadJson(reader, objectType, existingValue, serializer, func);
							break;
						case "momentRewardChance":
							temp.momentRewardChance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "momentRewardDistribution":
							temp.momentRewardDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>(reader, objectType, existingValue, serializer);
							break;
						default:
							// Unknown names are skipped together with their values, and reading
							// stops at this object's EndObject, leaving absent fields at their
							// defaults.
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}

			return temp;
		}
        
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if(value == null)
            {
                writer.WriteNull();
                return;
            }

            MatchupInfoTunables matchupInfoTunables = (MatchupInfoTunables)value;

            writer.WriteStartObject();
            writer.WritePropertyName("LevelBucketsRange");
            serializer.Serialize(writer, matchupInfoTunables.LevelBucketsRange);
            writer.WritePropertyName("xpForMoments");
            serializer.Serialize(writer, matchupInfoTunables.xpForMoments);
            writer.WritePropertyName("momentRewardChance");
            // The float is written directly as a value while the collections go through the
            // serializer; the four properties are always written in this order.
            writer.WriteValue(matchupInfoTunables.momentRewardChance);
            writer.WritePropertyName("momentRewardDistribution");
            serializer.Serialize(writer, matchupInfoTunables.momentRewardDistribution);
            writer.WriteEndObject();
        }
	}

    public class MatchupInfoTunablesConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            MatchupInfoTunables.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            return MatchupInfoTunables.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(System.Type objectType)
        {
            return typeof(MatchupInfoTunables).IsAssignableFrom(objectType);
        }
    }
}
