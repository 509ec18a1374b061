using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// This class represets item data that can be queried from the server.
// i.e. The data that we compare to user's collection in order to fine
// which cards in the catalog the user has collected
namespace ZendaTro
{
	/// <summary>
	/// One catalog entry; the cheap key fields are read at construction and the full PlayerData is
	/// built later on request.
	/// </summary>
	public class CardCatalogPlayerData
	{
		private static JsonSerializer reader = JsonSerializer.Create(SerializerSettings.ReaderSettings);
	
		private JObject _data = null;

		public string templateId;
		public ItemRank rank;
		public Country country;
		public int cardSet;

		private PlayerData _playerData = null;
	
		public CardCatalogPlayerData(JObject data)
		{
			_data = data;

			// Each of these keys must be present; a missing key leaves a null token and the call
			// fails, so a malformed entry stops the whole catalog build.
			templateId = data["templateId"].Value<string>();
			rank = data["rank"].Value<string>().ToEnum<ItemRank>();
			country = data["country"].Value<string>().ToEnum<Country>();
			cardSet = data["cardSet"].Value<int>();
		}
	
		// This function is to defer expensive object creation until we actually need
		// it.  A new instance of CardCatalogPlayerData objects are created whenever a user
		// logs into the game.  Due to the above reason, we don't want this object created
		// all the time, so we apply a on demand strategy where it is only created when we need it.
		public PlayerData ToPlayerData()
		{
			// Built once and cached, so later calls return the same PlayerData instance.
			if (_playerData == null)
			{
				_playerData = _data.ToObject<PlayerData>(reader);
			}
			return _playerData;
		}
	}
}
