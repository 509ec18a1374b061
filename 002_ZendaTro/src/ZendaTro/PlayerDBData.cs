using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using dortelor.tech; 


// This class represents the JSON data found in playerDB.json, basically a catalog describing all the possible
// players a player can acquire.  These data are only imported into a gameInstance on first login into an asset.
// Once a player data has been registered with a gameInstance and stored into DB, all data describing that
// game instance is found in the game instance's directory in DB.
namespace ZendaTro
{
	// Since this class is serialized using Newtonsoft, attributes here indicate the property name in the Json file.
	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerDBData
	{
		private JsonSerializer reader = JsonSerializer.Create(SerializerSettings.ReaderSettings);
	
		[JsonProperty]
		public SortedDictionary<ItemRank, SortedDictionary<PlayerRole, List<string>>> ByRank;
	
		[JsonProperty]
		public Dictionary<string, JObject> ByID;
	
		[JsonProperty]
		private Dictionary<Country, List<int>> CardSetsByCountry;

		/// <summary>
		/// Built lazily on first access of CountryPlayerDict; null means not built yet.
		/// </summary>
		private Dictionary<Country, Dictionary<int, List<CardCatalogPlayerData>>> _countryPlayerDict = null;
		private Dictionary<Country, Dictionary<int, List<CardCatalogPlayerData>>> CountryPlayerDict
		{
			get
			{
				if (_countryPlayerDict == null)
				{
					InitializeCountryPlayerDict();
				}
	
				return _countryPlayerDict;
			}
			set { _countryPlayerDict = value; }
		}
	
		public PlayerData CreatePlayerInstance(string templateId, ApiParams apiParams)
		{
			// Throws KeyNotFoundException for an unknown templateId. Each call builds a new
			// PlayerData from the JSON.
			PlayerData player = ByID[templateId].ToObject<PlayerData>(reader);
			
			if(apiParams != null)
				player._id = apiParams.CreateDocId<PlayerData>(player);
		    else
				player._id = "DUMMY";

			return player;
		}
	
		public IList<int> GetCardSetsForCountry(Country country)
		{
			// Asking for a country with no card sets adds an empty list for it.
			return CardSetsByCountry.getOrCreate(country);
		}
	
		/// <summary>
		/// Returns the live cached list, not a copy, and adds empty entries for unseen country and
		/// set pairs, so callers that change the list change the catalog.
		/// </summary>
		public List<CardCatalogPlayerData> GetAllPlayersForCountry(Country country, int cardSet)
		{
			Dictionary<int, List<CardCatalogPlayerData>> sets;
			if (!CountryPlayerDict.TryGetValue(country, out sets))
			{
				sets = new Dictionary<int, List<CardCatalogPlayerData>>();
				CountryPlayerDict.Add(country, sets);
			}

			if (!sets.ContainsKey(cardSet))
			{
				sets.Add(cardSet, new List<CardCatalogPlayerData>());
			}
			
			return CountryPlayerDict[country][cardSet];
		}
	
		public List<CardCatalogPlayerData> GetAllPlayersForCountryExcludingLegendReward(GameStateProxy gsProxy, Country country, int cardSet)
		{
			// A copy, so the Remove below leaves the cached catalog list whole.
			List<CardCatalogPlayerData> players = new List<CardCatalogPlayerData>(GetAllPlayersForCountry(country, cardSet));
	
			string cardTemplateID = gsProxy.tuning.cardcatalog.GetTemplateCardRewardID(country);
			// An empty template ID means the country has no card reward.
			if (cardTemplateID != string.Empty)
			{
				if (gsProxy.tuning.playerdb.CreatePlayerInstance(cardTemplateID, null).rank == ItemRank.Legend)
				{
					// can't just do a RemoveAt from index, because the player list isn't sorted by rarity
					// maybe it should be
					players.Remove(players.Find(pData => pData.templateId == cardTemplateID));
				}
			}
			return players;
		}
	
		public string GetCardCollectedDisplayText(GameStateProxy gsProxy, Country country, int countrySet, out int collectedPlayersCount, out int totalPlayersCount)
		{
			List<CardCatalogPlayerData> players = GetAllPlayersForCountryExcludingLegendReward(gsProxy, country, countrySet);
			totalPlayersCount = players.Count;
			// Indexing throws if the country or set is missing from the grouping;
			// GetAllPlayersForCountry above has just created both keys, so they exist. Only the
			// cards of the list without the legend reward count, as for the total.
			collectedPlayersCount = GroupPlayerTemplateIdsByCountry(gsProxy.collection.GetItems())[country][countrySet].Count(players.Contains);
			// Clamped so the text never shows more collected than total.
			collectedPlayersCount = Math.Min(totalPlayersCount, collectedPlayersCount);
	
			return string.Format("{0} / {1}", collectedPlayersCount, totalPlayersCount);
		}
	
		public List<CardCatalogPlayerData> GetCollectedPlayersForCountry(Country country, int cardSet, GameStateProxy gsProxy)
		{
			List<CardCatalogPlayerData> players = GetAllPlayersForCountry(country, cardSet);
			// GetItems is called once per catalog player.
			return players.FindAll(player => gsProxy.collection.GetItems().Contains(player.templateId));
		}
	
		/// <summary>
		/// Builds a fresh grouping each call, covering every country and set in the catalog, even
		/// ones with nothing collected.
		/// </summary>
		public IDictionary<Country, Dictionary<int, IList<CardCatalogPlayerData>>> GroupPlayerTemplateIdsByCountry(IList<string> collectedTemplateIDs)
		{
			Dictionary<Country, Dictionary<int, IList<CardCatalogPlayerData>>> groupDict =
				new Dictionary<Country, Dictionary<int, IList<CardCatalogPlayerData>>>();
	
			foreach (KeyValuePair<Country, Dictionary<int, List<CardCatalogPlayerData>>> entry in CountryPlayerDict)
			{
				Country country = entry.Key;
				groupDict[country] = new Dictionary<int, IList<CardCatalogPlayerData>>();
	
				foreach (KeyValuePair<int, List<CardCatalogPlayerData>> players in CountryPlayerDict[country])
				{
					groupDict[country][players.Key] = players.Value.FindAll(player => collectedTemplateIDs.Contains(player.templateId));
				}
			}
			return groupDict;
		}
	
		public bool DoesPlayerHaveAllCardsInSet(Country country, int set, GameStateProxy gsProxy)
		{
			List<CardCatalogPlayerData> potentialPlayersForCountry = GetAllPlayersForCountryExcludingLegendReward(gsProxy, country, set);
			List<CardCatalogPlayerData> collectedPlayersForCountry = GetCollectedPlayersForCountry(country, set, gsProxy);
	
			int totalCards = potentialPlayersForCountry.Count;
			int playerCollectedCount = collectedPlayersForCountry.FindAll(potentialPlayersForCountry.Contains).Count;
	
			// Only the collected cards of the list without the legend reward count, the same list as
			// the total.
			return (playerCollectedCount >= totalCards);
		}

		public string GetDisplayCountrySetIndex(Country country, int set)
		{
			// The index is zero-based, so the first set shows as "1". A set not in the list gives
			// -1 and shows as "0".
			return (GetCountrySetIndex(country, set) + 1).ToString();
		}

		private int GetCountrySetIndex(Country country, int set)
		{
			return GetCardSetsForCountry(country).IndexOf(set);
		}
	
		// @Performance:  This piece of logic is done every time users login.  For a user who has collected
		// each and every card in the game, this will take up a significant amount of time to build.
		// Evaluate the trade offs to see if it is better to cache them on the client disk.
		private void InitializeCountryPlayerDict()
		{
			// Assigned before the loop so that GetAllPlayersForCountry, reading CountryPlayerDict,
			// does not start this build again.
			CountryPlayerDict = new Dictionary<Country, Dictionary<int, List<CardCatalogPlayerData>>>();
	
			Dictionary<string, JObject> players = ByID;
			foreach (KeyValuePair<string, JObject> playerPair in players)
			{
				CardCatalogPlayerData playerData = new CardCatalogPlayerData(playerPair.Value);
				Country country = playerData.country;
	
				List<CardCatalogPlayerData> playerList = GetAllPlayersForCountry(country, playerData.cardSet);
				playerList.Add(playerData);
			}
		}
	}

	// Forces ahead-of-time compilation of the generic dictionaries used by PlayerDBData.
	internal static class __HintAOT_PlayerDBData
	{
		private static void __HintAOT_PlayerDBDataFunc(this PlayerDBData pThis)
		{
			SortedDictionary<PlayerRole, List<string>> roleDict = new SortedDictionary<PlayerRole, List<string>>();
			int roleCount = roleDict.Count;
			roleCount++;

			Dictionary<Country, List<int>> cardSetDict = new Dictionary<Country, List<int>>();
			int cardSetCount = cardSetDict.Count;
			cardSetCount++;
		}
	}
}
