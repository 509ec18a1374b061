/*
 * Defines sorted lookup tables for player levelling and reads and writes them as JSON by hand. The
 * tables are growth curves mapping level to XP, rank thresholds, fusion bonuses and XP transfer.
 * PlayerLevelsDataConverter routes Newtonsoft serialization of PlayerLevelsData to its static
 * ReadJson and WriteJson. ReadJson passes each known property to the matching dictionary type's
 * ReadJson, which calls JsonDeserializer.DeserializeDictionaryType and uses LevelsDict.ReadJson
 * for nested level tables. Once loaded, GetLevel, GetRankForLevel and GetRequiredXpForLevel answer
 * queries from these tables.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace ZendaTro
{
	/// <summary>
	/// Maps a level number to an int value. Being a SortedDictionary, it iterates in ascending
	/// level order.
	/// </summary>
	public class LevelsDict : SortedDictionary<int, int> 
	{
		public static LevelsDict ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return JsonDeserializer.DeserializeDictionaryType<LevelsDict, int, int>(reader, objectType, existingValue, serializer);
		}
	}
	
	public class GrowthCurveDict : SortedDictionary<eGrowthCurveType,LevelsDict> 
	{
		public static GrowthCurveDict ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// LevelsDict.ReadJson is passed as the reader for each nested value, so every curve is
			// parsed as a level table.
			return JsonDeserializer.DeserializeDictionaryType<GrowthCurveDict, eGrowthCurveType, LevelsDict>(
				reader, objectType, existingValue, serializer, LevelsDict.ReadJson);
		}
	}

	public class EvoBonusXpTransferDict : SortedDictionary<ItemRank,int> 
	{ 
		public static EvoBonusXpTransferDict ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return JsonDeserializer.DeserializeDictionaryType<EvoBonusXpTransferDict, ItemRank, int>(reader, objectType, existingValue, serializer);
		}
	}

	public class XpTransferDict : SortedDictionary<ItemRank,LevelsDict> 
	{
		public static XpTransferDict ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return JsonDeserializer.DeserializeDictionaryType<XpTransferDict, ItemRank, LevelsDict>(
				reader, objectType, existingValue, serializer, LevelsDict.ReadJson);
		}
	}

	public class BonusesDict : SortedDictionary<FusionBonusTypes, double>
	{ 
		public static BonusesDict ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return JsonDeserializer.DeserializeDictionaryType<BonusesDict, FusionBonusTypes, double>(reader, objectType, existingValue, serializer);
		}
	}

	public class PlayerLevelsDataConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			PlayerLevelsData.WriteJson(writer, value, serializer);
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return PlayerLevelsData.ReadJson(reader, objectType, existingValue, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			// Accepts PlayerLevelsData and any type derived from it.
			return typeof(global::ZendaTro.PlayerLevelsData).IsAssignableFrom(objectType);
		}
	}
	
	[JsonConverter(typeof(PlayerLevelsDataConverter))]
	public class PlayerLevelsData
	{
		// Serialized
		public GrowthCurveDict GrowthCurves;
		public EvoBonusXpTransferDict EvoBonusXpTransfer;
		public BonusesDict Bonuses;
		public XpTransferDict XpTransfer;

		public PlayerLevelsData()
		{
		}

		public PlayerLevelsData(
			GrowthCurveDict growthCurve,
			EvoBonusXpTransferDict evoBonus,
			BonusesDict bonuses,
			XpTransferDict xpTransfer)
		{
			this.GrowthCurves = growthCurve;
			this.XpTransfer = xpTransfer;
			this.EvoBonusXpTransfer = evoBonus;
			this.Bonuses = bonuses;
		}

		/// <summary>
		/// Uses the same token walk as the other hand-written readers. Unknown properties are
		/// skipped, and an absent property leaves its dictionary null.
		/// </summary>
		public static PlayerLevelsData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			PlayerLevelsData s = new PlayerLevelsData();
			
			string sPropertyName;
			
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					sPropertyName = reader.Value.ToString();
					switch(sPropertyName)
					{
						case "GrowthCurves":
						{
							s.GrowthCurves = GrowthCurveDict.ReadJson(reader, objectType, existingValue, serializer);
							break;
						}
						case "EvoBonusXpTransfer":
						{
							s.EvoBonusXpTransfer = EvoBonusXpTransferDict.ReadJson(reader, objectType, existingValue, serializer);
							break;
						}
						case "Bonuses":
						{
							s.Bonuses = BonusesDict.ReadJson(reader, objectType, existingValue, serializer);
							break;
						}
						case "XpTransfer":
						{
							s.XpTransfer = XpTransferDict.ReadJson(reader, objectType, existingValue, serializer);
							break;
						}
						default: 
						{
							reader.Skip();
							break;
						}
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			return s;
		}
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			
			PlayerLevelsData s = (PlayerLevelsData)value;
			
			writer.WriteStartObject();

			writer.WritePropertyName("GrowthCurves");
			serializer.Serialize(writer, s.GrowthCurves);

			writer.WritePropertyName("EvoBonusXpTransfer");
			serializer.Serialize(writer, s.EvoBonusXpTransfer);

			writer.WritePropertyName("Bonuses");
			serializer.Serialize(writer, s.Bonuses);

			writer.WritePropertyName("XpTransfer");
			serializer.Serialize(writer, s.XpTransfer);

			writer.WriteEndObject();
		}
		

		/// <summary>
		/// Returns the highest level whose required XP is at or below xp, counting up from level 0
		/// while the next level exists. Example: with a curve {1:0, 2:100, 3:250} and xp 150,
		/// levels 1 and 2 pass and 150 &lt; 250 stops the loop, giving 2. With xp 300, level 4 is
		/// missing, giving 3. If xp is below level 1's value, or level 1 is absent, the result is
		/// 0. A curveType missing from GrowthCurves throws KeyNotFoundException.
		/// </summary>
		public int GetLevel(eGrowthCurveType curveType, double xp)
		{
			int level = 0; 

			for (; level <= GrowthCurves[curveType].Count; level++)
			{
				int nextLevel = level + 1;

				if (GrowthCurves[curveType].ContainsKey(nextLevel) == false)
					break;

				if (xp < GrowthCurves[curveType][nextLevel])
					break;
			}
	
			return level;
		}

		// @NOTE:  This can work as an independent function if you wish to create/destroy players that
		// are of a certain rank.
		public ItemRank GetRankForLevel(int level)
		{
			// Starts from Bronze and its threshold, so a level below every threshold still yields
			// Bronze. A missing Bronze entry throws.
			ItemRank rank = ItemRank.Bronze;
			int requiredLevel = EvoBonusXpTransfer[ItemRank.Bronze];

			// Iterates in ascending ItemRank order and takes a rank only when its threshold is
			// strictly above the current one and no more than level. Example: with {Bronze:1,
			// Silver:10, Gold:20} and level 15, Silver (10) is taken and Gold (20) is not, giving
			// Silver. When two ranks have equal thresholds, the earlier rank wins.
			foreach (var evo in EvoBonusXpTransfer)
			{
				if (evo.Value > requiredLevel && evo.Value <= level)
				{
					rank = evo.Key;
					requiredLevel = evo.Value;
				}
			}

			return rank;
		}

		public double GetRequiredXpForLevel(eGrowthCurveType curveType, int level)
		{
			// Only a missing level falls back to MaxValue. A curveType absent from GrowthCurves
			// throws.
			if (GrowthCurves[curveType].ContainsKey(level) == true)
			{
				return GrowthCurves[curveType][level];
			}

			// Huge number needed to push the player to a incrementally higher rank level
			return double.MaxValue;
		}
	}
}
