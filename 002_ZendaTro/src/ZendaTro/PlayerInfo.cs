/*
 * Creates player instances from the tuning playerdb, either from a given template id or from a
 * template chosen through apiParams.r.Choice among those listed for a rank and role. The
 * ForInventory and ForLineup variants then register the new player in the game state's inventory
 * or lineup. The apiParams overloads pass apiParams to CreatePlayerInstance, while the
 * PlayerDBData overload passes null.
 */
using ZendaTro.Util;
using dortelor.tech;
using UnityEngine;

namespace ZendaTro
{
	public static class PlayerInfo
	{
		/// <summary>
		/// ByRank[rank][role] must exist for the pair; the chosen template id is then passed to
		/// CreatePlayerFromDB.
		/// </summary>
		public static PlayerData GetPlayerFromDB(ApiParams apiParams, PlayerRole role, ItemRank rank)
		{
			string templateId = apiParams.r.Choice<string>(apiParams.tuning.playerdb.ByRank[rank][role]);
			return CreatePlayerFromDB(apiParams, templateId);
		}

		// Creates on playerdb object
		public static PlayerData CreatePlayerFromDB(ApiParams apiParams, string templateId)
		{
			PlayerData player = apiParams.tuning.playerdb.CreatePlayerInstance(templateId, apiParams);
			return player;
		}

		// NOTE this is used by the Trade benchmark. don't use
		public static PlayerData CreatePlayerFromDB(PlayerDBData playerdb, string templateId)
		{
			PlayerData player = playerdb.CreatePlayerInstance(templateId, null);
			return player;
		}

		public static PlayerData CreatePlayerFromDBForInventory(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			PlayerData player = GetPlayerFromDB(apiParams, role, rank);
			state.AddTransformPlayerDataToInventory(apiParams, player);
			return player;
		}

		/// <summary>
		/// Here id is a template id, not a player document id.
		/// </summary>
		public static PlayerData CreatePlayerFromDBForInventory( ApiParams apiParams, GameStateData state, string id)
		{
			PlayerData player = CreatePlayerFromDB(apiParams, id);
			state.AddTransformPlayerDataToInventory(apiParams, player);
			return player;
		}

		public static PlayerData CreatePlayerFromDBForLineup(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			PlayerData player = GetPlayerFromDB(apiParams, role, rank);
			state.AddTransformPlayerDataToLineup(apiParams, player);
			return player;
		}

		public static PlayerData CreatePlayerFromDB(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			PlayerData player = GetPlayerFromDB(apiParams, role, rank);
			return player;
		}
	}
}
