/*
 * Provides typed dictionary and list wrappers keyed by game enums, each with a static ReadJson
 * that hands its own concrete type to JsonDeserializer. CardPackGenData uses these wrappers to
 * read card pack generation settings from a JSON object, walking it property by property,
 * dispatching each known name to the matching wrapper or helper and skipping the rest. GrabBag
 * keeps per-category counts of item ranks. ShuffleItems expands those counts into shuffled lists,
 * and TakeItem consumes them from the front, so ShuffleItems must run before any TakeItem for a
 * category.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using dortelor.tech;
using ZendaTro;
using ZendaTro.ClientDisplay;
using ZendaTro.RandomExtensions;

#region Converter Methods

namespace ZendaTro
{
    internal static class __AOT_HINTS__CardPacks{
        /// <summary>
        /// Each call names one closed combination of container, key and value type for
        /// DeserializeDictionaryType, all against the same reader and arguments. The two
        /// combinations whose values are GaussianParams pass null instead of im.
        /// </summary>
        public static void ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
        {
			JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<PlayerCardGenData>, ItemRank, PlayerCardGenData > ( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<AbilityCardGenData>, ItemRank, AbilityCardGenData >( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<PlayerInfoColorData>, ItemRank, PlayerInfoColorData >( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<CardColors>, ItemRank, CardColors >( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<GaussianParams>, ItemRank, GaussianParams>(reader, objectType, existingValue, serializer, null );
			JsonDeserializer.DeserializeDictionaryType<SkillTypesDict<GaussianParams>, SkillTypes, GaussianParams>(reader, objectType, existingValue, serializer, null );
			JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SortedDictionary<string, eGrowthCurveType>>, PlayerType, SortedDictionary<string, eGrowthCurveType>>(reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<GaussianParams>, PlayerType, GaussianParams >( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SkillTypesDict<GaussianParams>>, PlayerType, SkillTypesDict<GaussianParams> >( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SkillTypesDict<int>>, PlayerType, SkillTypesDict<int> >( reader, objectType, existingValue, serializer, im );
			JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SortedDictionary<string, int>>, PlayerType, SortedDictionary<string, int> >( reader, objectType, existingValue, serializer, im );
		}
    }
}
#endregion
#region Item Ranks Dict
namespace ZendaTro
{
    /// <summary>
    /// Sorted by ItemRank, so enumeration visits ranks in the key type's default order. ReadJson
    /// passes ItemRanksDict&lt;T&gt; itself as the container type, so the result is this subclass
    /// and not a plain SortedDictionary.
    /// </summary>
    public class ItemRanksDict<T> : SortedDictionary<ItemRank, T>
    {
        public ItemRanksDict() { }

        public static ItemRanksDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
        {
			return JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<T>,ItemRank, T>( reader, objectType, existingValue, serializer, im );
        }
    }
}
#endregion
#region Skill Types Dict
namespace ZendaTro
{
    /// <summary>
    /// Same pattern as ItemRanksDict, but keyed and sorted by SkillTypes.
    /// </summary>
    public class SkillTypesDict<T> : SortedDictionary<SkillTypes, T>
    {
        public SkillTypesDict() { }

        public static SkillTypesDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
        {
			return JsonDeserializer.DeserializeDictionaryType<SkillTypesDict<T>, SkillTypes, T>( reader, objectType, existingValue, serializer, im );
        }
	}
}
#endregion
#region Team Slot Types Dict
namespace ZendaTro
{
    /// <summary>
    /// Unlike the neighbouring wrappers, this one derives from Dictionary, so its TeamSlotType keys
    /// are not enumerated in sorted order.
    /// </summary>
    public class TeamSlotTypesDict<T> : Dictionary<TeamSlotType, T>
    {
        public TeamSlotTypesDict() { }

        public static TeamSlotTypesDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
        {
			return JsonDeserializer.DeserializeDictionaryType<TeamSlotTypesDict<T>,TeamSlotType, T>( reader, objectType, existingValue, serializer, im );
        }
	}
}
#endregion
#region Role Dict 
namespace ZendaTro
{
    public class PlayerRolesDict<T> : SortedDictionary<PlayerRole, T>
    {
        public PlayerRolesDict() { }

        public static PlayerRolesDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
        {
            return JsonDeserializer.DeserializeDictionaryType<PlayerRolesDict<T>, PlayerRole, T>(reader, objectType, existingValue, serializer, im);
        }
	}

	/// <summary>
	/// List counterpart of the dictionary wrappers, read through DeserializeListType so the result
	/// is a PlayerRolesList.
	/// </summary>
	public class PlayerRolesList : List<PlayerRole>
	{
        public PlayerRolesList() { }

        public static PlayerRolesList ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
		{
			return JsonDeserializer.DeserializeListType<PlayerRolesList, PlayerRole>( reader, objectType, existingValue, serializer, im );
		}
	}

	public class PlayerTypesDict<T> : SortedDictionary<PlayerType, T>
	{
		public PlayerTypesDict() { }

		public static PlayerTypesDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
		{
			return JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<T>, PlayerType, T>( reader, objectType, existingValue, serializer, im );
		}
	}

	public class BoostLevelsDict<T> : SortedDictionary<BoostLevel, T>
	{
		public BoostLevelsDict() { }

		public static BoostLevelsDict<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null)
		{
			return JsonDeserializer.DeserializeDictionaryType<BoostLevelsDict<T>, BoostLevel, T>( reader, objectType, existingValue, serializer, im );
		}
	}

	public class EvoItemList : List<EvoItemName>
	{
		public EvoItemList() { }

		/// <summary>
		/// Takes no instantiate method and passes null to DeserializeListType.
		/// </summary>
		public static EvoItemList ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			return JsonDeserializer.DeserializeListType<EvoItemList, EvoItemName>( reader, objectType, existingValue, serializer, null );
		}

	}

#endregion
#region CardPackGenData
    /// <summary>
    /// Settings for generating one card pack. Every field starts at its default (0 or null) and
    /// keeps it when its property is absent from the JSON.
    /// </summary>
    public class CardPackGenData
    {
        public int CardsPerPack;
        public string CardPackCounterName;
        public SortedDictionary<CardTypes,int> CardTypesDistribution;
        public PlayerRolesList PlayerRolesList;
        public PlayerRolesDict<int> PlayerRolesDistribution;
        public ItemRanksDict<int> PlayerRanksDistribution;
        public PlayerTypesDict<int> BoostRolesDistribution;
        public ItemRanksDict<int> BoostRanksDistribution;
        public SkillTypesDict<int> AbilityTypesDistribution;
        public ItemRanksDict<int> AbilityRanksDistribution;
        public SortedDictionary<EvoDropTypes,int> DropRatesDistribution;
        public SortedDictionary<CurrencyType, int> CurrencyTypeDistribution;
        public SortedDictionary<CurrencyType, GaussianParams> CurrencyTypeAmount;

        /// <summary>
        /// Works whether the reader sits on the StartObject token or just before it, because tokens
        /// other than property names and EndObject are passed over. A property name selects the
        /// field to fill, unknown names are skipped with their whole value, and the first EndObject
        /// seen at this level ends the loop. Each helper must leave the reader on the last token of
        /// its value, so that the following Read lands on the next property or the closing brace.
        /// </summary>
        public static CardPackGenData ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            CardPackGenData data = new CardPackGenData();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "CardsPerPack":
                            data.CardsPerPack = JsonDeserializer.DeserializeValue<int>( reader );
                            break;
                        case "CardPackCounterName":
                            data.CardPackCounterName = JsonDeserializer.DeserializeValue<string>( reader );
                            break;
                        case "CardTypesDistribution":
                            data.CardTypesDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CardTypes, int>, CardTypes, int>(reader, objectType, existingValue, serializer);
                            break;
                        case "PlayerRolesList":
                            // The namespace qualifier makes the type, not the field of the same
                            // name, the target of ReadJson.
                            data.PlayerRolesList = ZendaTro.PlayerRolesList.ReadJson( reader, objectType, existingValue, serializer );
                            break;
                        case "PlayerRolesDistribution":
                            data.PlayerRolesDistribution = PlayerRolesDict<int>.ReadJson( reader, objectType, existingValue, serializer );
                            break;
                        case "PlayerRanksDistribution":
                            data.PlayerRanksDistribution = ItemRanksDict<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "BoostRolesDistribution":
                            data.BoostRolesDistribution = PlayerTypesDict<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "BoostRanksDistribution":
                            data.BoostRanksDistribution = ItemRanksDict<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "AbilityTypesDistribution":
                            data.AbilityTypesDistribution = SkillTypesDict<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "AbilityRanksDistribution":
                            data.AbilityRanksDistribution = ItemRanksDict<int>.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "DropRatesDistribution":
                            data.DropRatesDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<EvoDropTypes, int>, EvoDropTypes, int>(reader, objectType, existingValue, serializer);
                            break;
                        case "CurrencyTypeDistribution":
                            data.CurrencyTypeDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CurrencyType, int>, CurrencyType, int>(reader, objectType, existingValue, serializer);
                            break;
                        case "CurrencyTypeAmount":
                            // Only this entry supplies an instantiate method,
                            // GaussianParams.ReadJson, to build each value.
                            data.CurrencyTypeAmount = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CurrencyType, GaussianParams>, CurrencyType, GaussianParams>(reader, objectType, existingValue, serializer, GaussianParams.ReadJson );
							break;
						default:
							// Skip consumes the whole value of an unrecognized property, including
							// nested objects or arrays, so the loop never mistakes a nested
							// EndObject for its own.
							reader.Skip();
							break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
            return data;
        }
    }
#endregion
#region Grab Bag - generic category system to make it easier to create large packs of items by drawing from a grab bag

    /// <summary>
    /// The dictionary itself maps each category to a count per ItemRank. The private items field
    /// holds the expanded, shuffled draw list per category and is separate from the dictionary's
    /// entries.
    /// </summary>
    public class GrabBag<T> : SortedDictionary<T, ItemRanksDict<int>>
    {
        private SortedDictionary<T, IList<ItemRank>> items = new SortedDictionary<T, IList<ItemRank>>();

        //============================================
        // Serialization
        public static GrabBag<T> ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // Builds each value in the bag as an ItemRanksDict<int> of rank counts.
            JsonDeserializer.InstantiateMethod im = (r, o, e, s) =>
            {
				return ItemRanksDict<int>.ReadJson(r, o, e, s);
			};
            return JsonDeserializer.DeserializeDictionaryType<GrabBag<T>, T, ItemRanksDict<int>>(reader, objectType, existingValue, serializer, im);
        }

        /// <summary>
        /// Uses Add, so a category that is already present throws ArgumentException instead of
        /// being replaced.
        /// </summary>
        public void AddDist(T type, ItemRanksDict<int> dist)
        {
            this.Add(type, dist);
        }

        /// <summary>
        /// Creates the category's count table on first use. It then writes back the count read
        /// through getOrCreate plus one, so each repeated call with the same rank raises that
        /// rank's count by one.
        /// </summary>
        public void AddItem(T type, ItemRank rank)
        {
            if (!ContainsKey(type))
            {
                this[type] = new ItemRanksDict<int>();
            }
            int ct = this[type].getOrCreate(rank);
            this[type][rank] = ct + 1;
        }

        /// <summary>
        /// Rebuilds the draw list of every category currently in the bag from its counts, then
        /// shuffles it with r. For counts {rank A: 2, rank B: 1}, the list is A, A, B before
        /// shuffling. Leftovers from a previous shuffle are cleared first, and the same List
        /// instance is reused for each category.
        /// </summary>
        public void ShuffleItems(IRandom r)
        {
            foreach (KeyValuePair<T, ItemRanksDict<int>> kvp in this)
            {
                T type = kvp.Key;

                if (!items.ContainsKey(type))
                {
                    items[type] = new List<ItemRank>();
                }
                items[type].Clear();
                var list = items[type];
                // Reading this[type] while enumerating this is allowed here because nothing in the
                // loop modifies the dictionary.
                foreach (var v in this[type])
                {
                    ItemRank rank = v.Key;
                    for (int i = 0, count = v.Value; i < count; ++i)
                    {
                        list.Add(rank);
                    }
                }
                r.Shuffle(list);
            }
        }

        /// <summary>
        /// Removes and returns the front of the category's shuffled list. A category that was never
        /// shuffled throws KeyNotFoundException, and an exhausted list throws
        /// ArgumentOutOfRangeException. Counts in the bag are not decremented, so the next
        /// ShuffleItems refills the full set.
        /// </summary>
        public ItemRank TakeItem(T itemType)
        {
            ItemRank itype = items[itemType][0];
            items[itemType].RemoveAt( 0 );
            return itype;
        }
    }
#endregion
}
