/*
 * Reads the starter pack definition from JSON. A StarterPack wraps a StarterPackDists and a
 * StarterPackCards, and each is parsed by its own nested class's ReadJson. The outer reader moves
 * to its value first and returns null for a JSON null, then sends Dists and Cards to the nested
 * readers. Those read their keys straight away and stop at their own EndObject. Unknown keys at
 * either level are skipped along with their values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro
{
	public class StarterPack
	{
		public StarterPackDists Dists = null;
		public StarterPackCards Cards = null;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static StarterPack ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var starterPack = new StarterPack();
			JsonDeserializer.MoveToValue(reader);
			if (reader.TokenType == JsonToken.Null)
				return null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "Dists": starterPack.Dists = StarterPackDists.ReadJson(reader, objectType, existingValue, serializer); break;
						case "Cards": starterPack.Cards = StarterPackCards.ReadJson(reader, objectType, existingValue, serializer); break;
						default: reader.Skip(); break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return starterPack;
		}
		/// <summary>
		/// Players is read as a GrabBag of PlayerType, and Items as a table from CardTypes to
		/// rank-keyed ints.
		/// </summary>
		public class StarterPackDists
		{
			public GrabBag<PlayerType> Players = null; 
			/// <summary>
			/// SortedDictionary orders entries by the enum's default comparer, so iteration follows
			/// the CardTypes underlying values rather than the order in the JSON.
			/// </summary>
			public SortedDictionary<CardTypes, ItemRanksDict<int>> Items = null;

			/// <summary>
			/// Overridden from JsonConvertable
			/// </summary>
			/// <param name="reader"></param>
			/// <param name="objectType"></param>
			/// <param name="existingValue"></param>
			/// <param name="serializer"></param>
			/// <returns></returns>
			public static StarterPackDists ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
			{
				var starterPackDists = new StarterPackDists();
				while (reader.Read())
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						switch (reader.Value.ToString())
						{
							case "Players":
								starterPackDists.Players = GrabBag<PlayerType>.ReadJson(reader, objectType, existingValue, serializer);
								break;

							case "Items":
								// The lambda wraps ItemRanksDict<int>.ReadJson, called with four
								// arguments and no value reader, in the InstantiateMethod delegate
								// that DeserializeDictionaryType takes for reading values.
								JsonDeserializer.InstantiateMethod instantiateItemRanksDictFunc = (r, o, e, s) => ItemRanksDict<int>.ReadJson(r, o, e, s);
								starterPackDists.Items = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CardTypes, ItemRanksDict<int>>, CardTypes, ItemRanksDict<int>>(reader, objectType, existingValue, serializer, instantiateItemRanksDictFunc);
								break;
							default: reader.Skip(); break;
						}
					}
					else if (reader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
				return starterPackDists;
			}
		}
		/// <summary>
		/// Fixed card lists, Players as PlayerRole values and Items as CardTypes values, each null
		/// unless its key appears.
		/// </summary>
		public class StarterPackCards
		{
			public List<PlayerRole> Players = null;
			public List<CardTypes> Items = null; 

			/// <summary>
			/// Overridden from JsonConvertable
			/// </summary>
			/// <param name="reader"></param>
			/// <param name="objectType"></param>
			/// <param name="existingValue"></param>
			/// <param name="serializer"></param>
			/// <returns></returns>
			public static StarterPackCards ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
			{
				var starterPackCards = new StarterPackCards();
				while (reader.Read())
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						switch (reader.Value.ToString())
						{
							case "Players":
								starterPackCards.Players = JsonDeserializer.DeserializeList<PlayerRole>(reader, objectType, existingValue, serializer);
								break;
							case "Items":
								starterPackCards.Items = JsonDeserializer.DeserializeList<CardTypes>(reader, objectType, existingValue, serializer);
								break;
							default: reader.Skip(); break;
						}
					}
					else if (reader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
				return starterPackCards;
			}
		}
	}
}
