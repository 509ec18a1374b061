/*
 * Reads card-generation settings from JSON, and reads and writes the CardPacksData root, which
 * holds a starter pack, card generation data and named pack definitions. Each ReadJson walks a
 * streaming JsonReader, switches on property names and hands each nested value to its own reader,
 * so control descends from CardPacksData to CardGenData, then ItemRanksDict, then
 * PlayerCardGenData or AbilityCardGenData, then GaussianParams. CardPacksDataConverter, attached
 * by attribute, routes Newtonsoft's serializer to the static ReadJson and WriteJson. Keys may come
 * in any order, unknown keys are skipped, and absent keys leave fields at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using Newtonsoft.Json;
using Random = UnityEngine.Random;

namespace ZendaTro
{
	/// <summary>
	/// Generation settings for player cards, stored per rank in CardGenData.Player and filled
	/// either by ReadJson or by the two-int constructor.
	/// </summary>
	public class PlayerCardGenData
	{
		public RandomExtensions.GaussianParams TotalStartingSkillPoints;
		public RandomExtensions.GaussianParams TotalPotentialSkillGrowth;

		public int TotalPotentialLevels;

		public RandomExtensions.GaussianParams SingleStartingSkillPoints;
		public RandomExtensions.GaussianParams EvolutionBonusLow;
		public RandomExtensions.GaussianParams EvolutionBonusHigh;
		public RandomExtensions.GaussianParams EvolutionPotentialLow;
		public RandomExtensions.GaussianParams EvolutionPotentialHigh;

		/// <summary>
		/// When an evolution occurs bonus levels are bestowed to the player.
		/// </summary>
		public int EvolvedBonusLevels;

		public PlayerCardGenData() { }

		/// <summary>
		/// Sets only the two integer counts; all six Gaussian fields keep their default values.
		/// </summary>
		public PlayerCardGenData(int totalPotentialLevels, int evolvedBonusLevels)
		{
			TotalPotentialLevels = totalPotentialLevels;
			EvolvedBonusLevels = evolvedBonusLevels;
		}

		/// <summary>
		/// Reading begins at once, so the reader must sit on the token before this object's
		/// StartObject. The first Read lands on StartObject, which neither branch handles. Each
		/// delegated reader must leave the reader on its value's last token, or a nested EndObject
		/// would end this loop early. A repeated key overwrites the earlier value.
		/// </summary>
		public static PlayerCardGenData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var playerCardGenData = new PlayerCardGenData();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "TotalStartingSkillPoints":
							playerCardGenData.TotalStartingSkillPoints = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "TotalPotentialSkillGrowth":
							playerCardGenData.TotalPotentialSkillGrowth = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "SingleStartingSkillPoints":
							playerCardGenData.SingleStartingSkillPoints = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "TotalPotentialLevels":
							playerCardGenData.TotalPotentialLevels = JsonDeserializer.DeserializeValue<int>(reader);
							break;

						case "EvolutionBonusLow":
							playerCardGenData.EvolutionBonusLow = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "EvolutionBonusHigh":
							playerCardGenData.EvolutionBonusHigh = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "EvolutionPotentialLow":
							playerCardGenData.EvolutionPotentialLow = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "EvolutionPotentialHigh":
							playerCardGenData.EvolutionPotentialHigh = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
							break;

						case "EvolvedBonusLevels":
							playerCardGenData.EvolvedBonusLevels = JsonDeserializer.DeserializeValue<int>(reader);
							break;

						// Skip on a PropertyName consumes that property's whole value, nested
						// objects and arrays included, so an unknown key cannot trigger the
						// EndObject branch.
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// The EndObject reached here closes this object, because nested values were
					// consumed above; running out of tokens also ends the loop and returns what
					// was filled.
					break;
				}
			}
			return playerCardGenData;
		}
	}

	/// <summary>
	/// Ability card settings, stored per rank in CardGenData.Ability; its ReadJson uses the same
	/// token loop as PlayerCardGenData.
	/// </summary>
	public class AbilityCardGenData
	{
		public RandomExtensions.GaussianParams Level;

		public static AbilityCardGenData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var abilityCardGenData = new AbilityCardGenData();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "Level":
							abilityCardGenData.Level = RandomExtensions.GaussianParams.ReadJson(reader, objectType, existingValue, serializer);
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
			return abilityCardGenData;
		}
	}

	public class CardGenData
	{
		public ItemRanksDict<PlayerCardGenData> Player;
		public ItemRanksDict<AbilityCardGenData> Ability;

		public CardGenData() { }

		/// <summary>
		/// Only the player table is set; Ability stays at its default.
		/// </summary>
		public CardGenData(ItemRanksDict<PlayerCardGenData> player)
		{
			Player = player;
		}

		public static CardGenData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var cardGenData = new CardGenData();
			// This reader moves to the value first, so a JSON null returns null rather than an
			// empty CardGenData, and the instance created above goes unused.
			JsonDeserializer.MoveToValue(reader);
			if (reader.TokenType == JsonToken.Null)
				return null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "Player":
							// ItemRanksDict gets the element reader as a delegate and uses it to
							// read its values.
							cardGenData.Player = ItemRanksDict<PlayerCardGenData>.ReadJson(reader, objectType, existingValue, serializer, PlayerCardGenData.ReadJson);
							break;
						case "Ability":
							cardGenData.Ability = ItemRanksDict<AbilityCardGenData>.ReadJson(reader, objectType, existingValue, serializer, AbilityCardGenData.ReadJson);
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
			return cardGenData;
		}
	}

	/// <summary>
	/// The attribute makes Newtonsoft use CardPacksDataConverter for this type, in place of its
	/// default member-based handling.
	/// </summary>
	[JsonConverter(typeof(CardPacksDataConverter))]
	public class CardPacksData
	{
		public StarterPack StarterPack = null;
		public CardGenData Cards = null;		
		public Dictionary<string, CardPackGenData> Packs = null;

		public CardPacksData() { }
		public CardPacksData(CardGenData cards)
		{
			Cards = cards;
		}

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static CardPacksData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Newtonsoft calls a converter's ReadJson with the reader already on the value's first
			// token, so Null is checked directly, with no MoveToValue step.
			if (reader.TokenType == JsonToken.Null)
				return null;
			var cardGenData = new CardPacksData();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "StarterPack":
							cardGenData.StarterPack = StarterPack.ReadJson(reader, objectType, existingValue, serializer);
							break;
						case "Cards":
							cardGenData.Cards = CardGenData.ReadJson(reader, objectType, existingValue, serializer);
							break;
						case "Packs":
							// Packs becomes a string-keyed dictionary, with
							// CardPackGenData.ReadJson supplied to read the values.
							cardGenData.Packs = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, CardPackGenData>, string, CardPackGenData>(reader, objectType, existingValue, serializer, CardPackGenData.ReadJson);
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
			return cardGenData;
		}

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="value"></param>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null object is written as JSON null, which ReadJson reads back as null.
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			var cardGenData = (CardPacksData)value;
			writer.WriteStartObject();

			// All three properties are always written in this fixed order, even when null;
			// ReadJson accepts any order. The nested values go through serializer.Serialize, so
			// their JSON form depends on how the serializer handles those types, and ReadJson must
			// be able to read that form back.
			writer.WritePropertyName("StarterPack");
			serializer.Serialize(writer, cardGenData.StarterPack);

			writer.WritePropertyName("Cards");
			serializer.Serialize(writer, cardGenData.Cards);

			writer.WritePropertyName("Packs");
			serializer.Serialize(writer, cardGenData.Packs);

			writer.WriteEndObject();
		}
	}

	public class CardPacksDataConverter : JsonConverter
	{
		override public void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			CardPacksData.WriteJson(writer, value, serializer);
		}

		override public object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			return CardPacksData.ReadJson(reader, objectType, existingValue, serializer);
		}

		override public bool CanConvert(System.Type objectType)
		{
			// IsAssignableFrom lets the converter claim CardPacksData and any type derived from
			// it.
			return typeof(CardPacksData).IsAssignableFrom(objectType);
		}
	}
}
