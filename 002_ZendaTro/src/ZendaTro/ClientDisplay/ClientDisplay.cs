/*
 * Parses client display settings for cards, player info panels and play-mode prefabs from JSON
 * into plain data classes. Each class has a static ReadJson that steps through a streaming
 * JsonReader, switches on property names, skips unknown keys and stops at its own EndObject;
 * fields whose keys never appear keep their initializers. Cards and PlayerInfo pass their
 * rank-keyed tables to ItemRanksDict, along with CardColors.ReadJson or
 * PlayerInfoColorData.ReadJson to read the entries. Cards, PlayerInfo and PlayModePrefabData first
 * move to their value and return null for a JSON null, while the entry readers begin reading
 * tokens at once.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace ZendaTro.ClientDisplay
{
	/// <summary>
	/// One entry of Cards.Colors: a background name and seven byte lists, each null unless its key
	/// appears.
	/// </summary>
	public class CardColors
	{
		public string BackgroundName = null;
		public List<byte> BackgroundStart = null;
		public List<byte> BackgroundEnd = null;
		public List<byte> ForegroundStart = null;
		public List<byte> ForegroundEnd = null;
		public List<byte> StatStart = null;
		public List<byte> StatEnd = null;
		public List<byte> CardCatalogBacking = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static CardColors ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var cardColorData = new CardColors();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "BackgroundName":
							cardColorData.BackgroundName = JsonDeserializer.DeserializeValue<string>(reader);
							break;

						case "BackgroundStart":
							cardColorData.BackgroundStart = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "BackgroundEnd":
							cardColorData.BackgroundEnd = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "ForegroundStart":
							cardColorData.ForegroundStart = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "ForegroundEnd":
							cardColorData.ForegroundEnd = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "StatStart":
							cardColorData.StatStart = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "StatEnd":
							cardColorData.StatEnd = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						case "CardCatalogBacking":
							cardColorData.CardCatalogBacking = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;

						// Skip on a PropertyName token consumes the entire value, nested
						// containers included, so an unknown key cannot end the loop early.
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return cardColorData;
		}
	}

	/// <summary>
	/// Glow starts as an empty list and DivisionPercent at 0.6, so both have values when the JSON
	/// omits them; Colors stays null unless present.
	/// </summary>
	public class Cards
	{
		public List<ItemRank> Glow = new List<ItemRank>();
		public float DivisionPercent = .6f;
		public ItemRanksDict<CardColors> Colors = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static Cards ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var cardsData = new Cards();
			// Moving onto the value first means a JSON null returns null rather than a Cards
			// holding defaults; the object created above is then unused.
			JsonDeserializer.MoveToValue(reader);
			if (reader.TokenType == JsonToken.Null)
				return null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "Glow":
							// A Glow key replaces the initial empty list instead of adding to it.
							cardsData.Glow = JsonDeserializer.DeserializeList<ItemRank>(reader, objectType, existingValue, serializer);
							break;
						case "DivisionPercent":
							cardsData.DivisionPercent = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "Colors":
							// ItemRanksDict reads the rank-keyed table and uses
							// CardColors.ReadJson as its value reader.
							cardsData.Colors = ItemRanksDict<CardColors>.ReadJson(reader, objectType, existingValue, serializer, CardColors.ReadJson);
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return cardsData;
		}
	}

	/// <summary>
	/// One entry of PlayerInfo.RankColorData. DivisionPercent defaults to 0.6 when absent, and the
	/// three byte lists stay null unless present. Its ReadJson has no null step and expects the
	/// reader just before a StartObject.
	/// </summary>
	public class PlayerInfoColorData
	{
		public float DivisionPercent = .6f;
		public List<byte> Top = null;
		public List<byte> Front = null;
		public List<byte> Backing = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static PlayerInfoColorData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var playerInfoColorData = new PlayerInfoColorData();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "DivisionPercent":
							playerInfoColorData.DivisionPercent = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "Top":
							playerInfoColorData.Top = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "Front":
							playerInfoColorData.Front = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						case "Backing":
							playerInfoColorData.Backing = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return playerInfoColorData;
		}
	}

	/// <summary>
	/// Built like Cards: Glow defaults to an empty list, and RankColorData maps ranks to
	/// PlayerInfoColorData entries.
	/// </summary>
	public class PlayerInfo
	{
		public List<ItemRank> Glow = new List<ItemRank>();
		public ItemRanksDict<PlayerInfoColorData> RankColorData = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static PlayerInfo ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var playerInfo = new PlayerInfo();
			JsonDeserializer.MoveToValue(reader);
			if (reader.TokenType == JsonToken.Null)
				return null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "Glow":
							playerInfo.Glow = JsonDeserializer.DeserializeList<ItemRank>(reader, objectType, existingValue, serializer);
							break;
						case "RankColorData":
							playerInfo.RankColorData = ItemRanksDict<PlayerInfoColorData>.ReadJson(reader, objectType, existingValue, serializer, PlayerInfoColorData.ReadJson);
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return playerInfo;
		}
	}

	/// <summary>
	/// Holds a string-to-int table, read into an hhDictionary, and a default name; both stay null
	/// unless their keys appear.
	/// </summary>
	public class PlayModePrefabData
	{
		public hhDictionary<string, int> PrefabPriorityDict = null;
		public string DefaultPrefabName = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static PlayModePrefabData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var playModePrefabData = new PlayModePrefabData();
			JsonDeserializer.MoveToValue(reader);
			if (reader.TokenType == JsonToken.Null)
				return null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "PrefabPriorityDict":
							// The values are plain ints, so no custom value reader is passed here,
							// unlike the ItemRanksDict calls.
							playModePrefabData.PrefabPriorityDict = JsonDeserializer.DeserializeDictionaryType<hhDictionary<string, int>, string, int>(reader, objectType, existingValue, serializer);
							break;

						case "DefaultPrefabName":
							playModePrefabData.DefaultPrefabName = JsonDeserializer.DeserializeValue<string>(reader);
							break;

						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return playModePrefabData;
		}
	}
}
