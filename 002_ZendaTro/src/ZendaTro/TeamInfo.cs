/*
 * Builds users and teams and generates CPU opponent teams. CreateNewTeam names the team, derives
 * state.Hash from its id, and fills five lineup slots from the starter pack with ranks taken from
 * a player-type pool. CreateOpponentTeam builds a team from RandomTeamDists, adding generated xp,
 * possible evolution and skill scaling. Without RandomTeamDists it falls back to CreateParityTeam,
 * which mirrors the user's lineup ranks and xp history. Both paths end by filling the team record
 * from its rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaTro.Util;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
	public static class TeamInfo
	{
		/// <summary>
		/// Fills energy for the first two EnergyType values, cast from 0 and 1, to the tuning
		/// maximum. The doc id and privateCode are assigned afterwards.
		/// </summary>
		public static UserData CreateNewUser( ApiParams apiParams, TransformApi.CreateNewTeamParams teamParams)
		{
			UserData user = UserData.CreateEmpty( false);

			for( int i = 0; i < 2; ++i)
			{
				user.GetEnergyByType( (EnergyType)i).SetEnergyLevel( apiParams, apiParams.tuning.prices.GetEnergyByType( (EnergyType)i).EnergyMax, false);
			}
			user._id = apiParams.CreateDocId<UserData>(user);
			user.privateCode = teamParams.privateCode;
			return user;
		}

		/// <summary>
		/// Picks a texture and a palette by index from the tuning lists.
		/// </summary>
		public static TeamData CreateNewTeam(ApiParams apiParams, GameStateData state, IItemPool<PlayerType> players)
		{
			var textures = apiParams.tuning.texturedb.textureIdList;
			string textureId = textures[apiParams.r.Next(textures.Count)];
			var palettes = apiParams.tuning.texturedb.paletteIdList;
			string paletteId = palettes[apiParams.r.Next(palettes.Count)];

			return CreateNewTeam(apiParams, state, players, textureId, paletteId);
		}

		/// <summary>
		/// The serializer with ReaderSettings converts each playerdb template into a new
		/// PlayerData.
		/// </summary>
		public static TeamData CreateNewTeam(ApiParams apiParams, GameStateData state, IItemPool<PlayerType> playerBag, string teamTextureId, string teamPaletteId)
		{
			JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);

            TeamData team = TeamData.Create();
			team.name = apiParams.r.Choice<string>(apiParams.tuning.teamnames.TeamNames);
			// Takes the first three characters of the name, so every team name must be at least
			// three characters long or Substring throws.
			team.shortName = team.name.Substring(0, 3).ToUpper();
			team._id = apiParams.CreateDocId<TeamData>(team);
			// The hash depends on the id assigned just above.
			state.Hash = apiParams.GetMD5(team._id);

			StarterPack starterPack = apiParams.tuning.cardpacks.StarterPack;
			playerBag.ShuffleItems(apiParams.r);

			team.textureId = teamTextureId;
			team.paletteId = teamPaletteId;

			// For drafting purposes, we want to keep track of duplicate player cards where some can be taken, others can't be
			SortedDictionary<string, List<string>> playerSelector = new SortedDictionary<string, List<string>>();

			// There are exactly five starter slots. The starter pack gives slot i its role, the
			// role's first mapped PlayerType draws a rank from the bag, and teamSlot is set to i
			// so that slot order matches lineup order.
			for( int i = 0; i < 5; ++i)
			{
				PlayerRole role = starterPack.Cards.Players[i];
				PlayerType type = PlayerDefs.data.Mappings.PlayerRoleToPlayerType[role][0];
				ItemRank rank = playerBag.TakeItem(type);

				// Create preferments
				string key = rank.ToString() + role.ToString();
				// The template list is copied once per rank-and-role key. Picks for the same key
				// share that copy, and the tuning list itself is never passed to TakeItem.
				if( playerSelector.ContainsKey(key) == false)
				{
					playerSelector[key] = new List<string>( apiParams.tuning.playerdb.ByRank[rank][role]);
				}

				string templateId = apiParams.r.TakeItem( playerSelector[key]);
				// Each starter player gets its own doc id and is tied to the new team's id.
				PlayerData player = apiParams.tuning.playerdb.ByID[templateId].ToObject<PlayerData>(serializer);

				player._id = apiParams.CreateDocId<PlayerData>(player);
				player.teamid = team._id;
				state.AddTransformPlayerData(apiParams, player);

				Util.Debug.Log( "Created Player {0} {1} {2}", player.firstName, player.lastName, player._id);

				player.teamSlot = (TeamSlotType)i;
				team.lineup.players.Add(player._id);
			}
            
			return team;
		}

		/// <summary>
		/// Replaces each lineup player's skills with skill * scale + 1, e.g. 40 at scale 0.5
		/// becomes 21.
		/// </summary>
		public static void ScaleTeamSkills( GameStateProxy opponent, double scale)
		{
			TeamData team = opponent.userTeam;

			List<PlayerData> lineupPlayers = opponent.players[team.lineup.players];

			foreach( PlayerData player in lineupPlayers)
			{
				SortedDictionary<SkillTypes, double> newSkills = new SortedDictionary<SkillTypes, double>();
				foreach( var key in player.skills.Keys )
				{
					newSkills[key] = ( player.skills[key] * scale) + (1);
				}
				player.skills = newSkills;
			}
		}

		/// <summary>
		/// Uses the team rating divided by 30 as the Gaussian's coefficient and half of that as
		/// sigma. The result is truncated to int, and zero or less leaves the record unchanged.
		/// </summary>
		private static void _GenerateTeamRecordFromRating( ApiParams apiParams, GameStateData opponentGameState)
		{
			TeamData team = opponentGameState.team;
			float rating = team.CalculateTeamRating(opponentGameState);
            float gaussCoefficient = rating / 30f;
			float gaussSigma = gaussCoefficient * 0.5f;

			int numVictories = (int)RandomExtensions.RandomExtensions.Gaussian( apiParams.r, new RandomExtensions.GaussianParams { team.record.GamesPlayed, gaussCoefficient, gaussSigma });
			if( numVictories <= 0)
			{
				return;
			}

			// Randomize Loss Ratio
			int[] machRest = apiParams.r.Permutation( 0, 2, 3);

			// Splits the count across the three MatchResult values in Permutation order: each
			// earlier value gets apiParams.r.Next(remaining) + 1 and the last gets the rest. For
			// 5, if the first gets 2 and the second 3, nothing remains and the loop stops before
			// the last is set.
			for( int restIndex = 0; restIndex < machRest.Length; ++restIndex)
			{
				if( restIndex == machRest.Length - 1)
				{
					team.record[(MatchResult)machRest[restIndex]] = numVictories;
				}
				else
				{
					int assignValue = apiParams.r.Next( numVictories) + 1;
					numVictories -= assignValue;
					team.record[(MatchResult)machRest[restIndex]] = assignValue;
				}

				if( numVictories <= 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Mirrors the user's lineup: a bag holding each user player's rank under its role's first
		/// PlayerType drives CreateNewTeam.
		/// </summary>
		public static TeamData CreateParityTeam(ApiParams apiParams, GameStateData opponentGameState, GameStateProxy userContext)
		{
			var newTeamParams = new TransformApi.CreateNewTeamParams();
			GrabBag<PlayerType> PlayerTypeBag = new GrabBag<PlayerType>();
			List<PlayerData> userLineupPlayers = userContext.players[userContext.userTeam.lineup.players];
			foreach (PlayerData player in userLineupPlayers)
			{
				PlayerType type = PlayerDefs.Mappings.PlayerRoleToPlayerType[player.role][0];
				PlayerTypeBag.AddItem(type, player.rank);
			}
			// 1 to 1
			newTeamParams.players = new GrabBagItemPool<PlayerType>(PlayerTypeBag);
			newTeamParams.doGiveCurrency = false; // <--- Don't give currency for the CPU, it made the unit tests go off

			// find limited colors to mate against
            var limitedPaletteIds = new List<string>( apiParams.tuning.texturedb.paletteIdList);
			// The user's own palette and texture ids are removed from copies of the tuning lists,
			// so the opponent picks from the other ids.
			limitedPaletteIds.Remove(userContext.userTeam.paletteId);
			string teamPaletteId = limitedPaletteIds[apiParams.r.Next(limitedPaletteIds.Count)];

            var limitedTextureId = new List<string>( apiParams.tuning.texturedb.textureIdList);
			limitedTextureId.Remove(userContext.userTeam.textureId);
			string teamTextureId = limitedTextureId[apiParams.r.Next(limitedTextureId.Count)];

			newTeamParams.optionalTeamTextureId = teamTextureId;
			newTeamParams.optionalTeamPaletteId = teamPaletteId;

			TransformApi.CreateNewTeam(apiParams, opponentGameState, newTeamParams);

			TeamData opponentTeam = opponentGameState.team;

			GameStateProxy opponentProxy = new GameStateProxy( opponentGameState, apiParams);
            // Opponent lineup players are grouped by rank so each user player can be paired with
            // one of the same rank. A user rank missing from the groups makes the lookup throw.
            var oppPlayersByRank = new Dictionary<ItemRank, List<PlayerData>>();
			var oppLineupPlayers = opponentProxy.players[opponentProxy.userTeam.lineup.players];
            oppLineupPlayers.ForEach(p => oppPlayersByRank.getOrCreate(p.rank).Add(p));

			PlayerLevelsData levelsData = apiParams.tuning.playerlevels;
			foreach (PlayerData user in userLineupPlayers)
			{
				PlayerData opp = apiParams.r.TakeItem(oppPlayersByRank[user.rank]);

				PlayerCardGenData card = apiParams.tuning.cardpacks.Cards.Player[opp.rank];

				// For an evolved user, the snapshot's pre-evolution xp is applied first, and the
				// current xp is applied after the evolution below.
				double xp = user.evolutionSnapshot == null ? user.xp : user.evolutionSnapshot.xp;
				
				// get old XP
				opp.AddXp( levelsData, card, xp);

				// The full level is passed as the delta, so skill growth is applied as if from
				// level zero.
				int levelDelta = opp.GetLevel( levelsData);
				Fusion.ApplyLevelDeltaToSkills(opp, levelDelta, card);

				// EVO
				if ( user.evolutionSnapshot != null )
				{
					// The fodder is a new inventory card of the same template, given the same
					// pre-evolution xp. If Evolve accepts it, the fodder is removed and opp.xp is
					// reset to zero, so the next AddXp adds the user's current xp from zero.
					PlayerData fodder = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, opponentGameState, opp.templateId);
					fodder.AddXp( levelsData, card, user.evolutionSnapshot.xp);

					int fodderLevelDelta = fodder.GetLevel( levelsData);
					Fusion.ApplyLevelDeltaToSkills(fodder, fodderLevelDelta, card);
                	
					Evolution.Evolve(apiParams, opponentGameState, opp, fodder);

					// get new XP
					opp.AddXp( levelsData, card, user.xp);
					int postLevelDelta = opp.GetLevel( levelsData);
					Fusion.ApplyLevelDeltaToSkills(opp, postLevelDelta, card);
				}
			}

			_GenerateTeamRecordFromRating(apiParams, opponentGameState);

			return opponentTeam;
		}

		/// <summary>
		/// A null randomTeam returns CreateParityTeam's result, which already has its record
		/// generated. Otherwise a team is built from two PlayerType rank distributions, then xp,
		/// evolution and scaling are applied.
		/// </summary>
		public static TeamData CreateOpponentTeam(ApiParams apiParams, GameStateData opponentGameState, GameStateProxy userContext, RandomTeamDists randomTeam)
		{
			TeamData team = null;
			if( randomTeam != null)
			{
				var newTeamParams = new TransformApi.CreateNewTeamParams();

				ItemRanksPDFPool items = new ItemRanksPDFPool();
				newTeamParams.players = items;
				newTeamParams.doGiveCurrency = false; // <--- Don't give currency for the CPU, it made the unit tests go off

				// create the pool
				for( int i = 0; i < 2; ++i)
				{
					items.AddDist( (PlayerType)i, randomTeam.RankChance);
				}

				// find limited colors to mate against
                var limitedPaletteIds = new List<string>( apiParams.tuning.texturedb.paletteIdList);
				limitedPaletteIds.Remove(userContext.userTeam.paletteId);
				string teamPaletteId = limitedPaletteIds[apiParams.r.Next(limitedPaletteIds.Count)];

                var limitedTextureId = new List<string>( apiParams.tuning.texturedb.textureIdList);
				limitedTextureId.Remove(userContext.userTeam.textureId);
				string teamTextureId = limitedTextureId[apiParams.r.Next(limitedTextureId.Count)];

				newTeamParams.optionalTeamTextureId = teamTextureId;
				newTeamParams.optionalTeamPaletteId = teamPaletteId;

				TransformApi.CreateNewTeam(apiParams, opponentGameState, newTeamParams);

				team = opponentGameState.team;

				// initialize the players
				foreach( string playerId in team.lineup.players)
				{
					PlayerData player = opponentGameState.players[playerId];

					// get the num xp and give it to the player
					AddRandomXpToPlayer(apiParams, player, randomTeam);

					// get the evochance
					float evoChance = randomTeam.EvoChance[player.rank];

					// Consolidate
					bool evolve = (apiParams.r.NextFloat() < evoChance) ? true : false;
					// A player evolves when NextFloat() is below its rank's EvoChance. The fodder
					// gets its own generated xp, and the player gets a second round of xp after
					// Evolve resets it.
					if( evolve)
					{
						PlayerData fodder = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, opponentGameState, player.templateId);

						AddRandomXpToPlayer(apiParams, fodder, randomTeam);

						Evolution.Evolve(apiParams, opponentGameState, player, fodder);
						
						AddRandomXpToPlayer(apiParams, player, randomTeam);
					}
				}

				// Scaling runs after xp and evolution, through a proxy built with null apiParams.
				ScaleTeamSkills(new GameStateProxy( opponentGameState, null), randomTeam.RatingScale);

				// This needs to come AFTER scaling the team.
				opponentGameState.team.ValidateTeam(opponentGameState, true);
			}
			else
			{
				return CreateParityTeam(apiParams, opponentGameState, userContext);
			}

			_GenerateTeamRecordFromRating(apiParams, opponentGameState);


            return team;
		}

		/// <summary>
		/// Multiplies a value drawn from the rank's RankPercentOfMaxXp Gaussian by the xp needed
		/// for max level: 0.4 of 10000 gives 4000 xp. The resulting full level is then used as the
		/// skill growth delta.
		/// </summary>
		private static void AddRandomXpToPlayer(ApiParams apiParams, PlayerData basePlayer, RandomTeamDists randomTeam)
		{
				// calculate the player XP
			PlayerLevelsData levelData = apiParams.tuning.playerlevels;
			PlayerCardGenData cardData = apiParams.tuning.cardpacks.Cards.Player[basePlayer.rank];
			double maxXP = basePlayer.GetXpRequiredForMaxLevel( levelData, cardData);

			// Gaussian
			double xpValue = RandomExtensions.RandomExtensions.Gaussian( apiParams.r, randomTeam.RankPercentOfMaxXp[basePlayer.rank]);
			
			double xpAmount = xpValue * maxXP;
			// convert to XP
			basePlayer.AddXp( levelData, cardData, xpAmount);

			// scale it
			int playerLevel = basePlayer.GetLevel(levelData);
			Fusion.ApplyLevelDeltaToSkills(basePlayer, playerLevel, cardData);
		}

		/// <summary>
		/// Sorts lineup players by summed skills, highest first. Each sum is truncated to int
		/// before subtracting: sums 120.7 and 98.2 compare as 98 - 120 = -22, so the 120.7 player
		/// comes first.
		/// </summary>
		private static List<PlayerData> SortLineupBySkill( TeamData team, GameStateProxy.PlayerDataDictProxy playersDict)
		{
			List<PlayerData> players = new List<PlayerData>();
			team.lineup.players.ForEach( id => players.Add(playersDict[id]));
			
			players.Sort((a, b) => (int)b.skills.Sum(kv => kv.Value) - (int)a.skills.Sum(kv => kv.Value));
            return players;
		}
		private static List<PlayerData> SortLineupBySkill( TeamData team, IDictionary<string, PlayerData> playersDict)
		{
			List<PlayerData> players = new List<PlayerData>();
			team.lineup.players.ForEach( id => players.Add(playersDict[id]));
			
			players.Sort((a, b) => (int)b.skills.Sum(kv => kv.Value) - (int)a.skills.Sum(kv => kv.Value));
            return players;
		}

		public static IList<TeamSlotType> GetValidSlots(PlayerRole role)
		{
			return PlayerDefs.Mappings.PlayerRoleToTeamSlot[role];
		}

		/// <summary>
		/// Returns true only when exactly one of the two players is in the lineup and both share a
		/// role. NoPlayersInLineup is true when both or neither of them are in the lineup.
		/// </summary>
		public static bool CanSwapPlayers( TeamData team, PlayerData playerOut, PlayerData playerIn)
		{
			bool NoPlayersInLineup = team.IsPlayerInLineup( playerOut._id) == team.IsPlayerInLineup( playerIn._id);

			return (NoPlayersInLineup == false) && (playerOut.role == playerIn.role);
		}
	}
}
