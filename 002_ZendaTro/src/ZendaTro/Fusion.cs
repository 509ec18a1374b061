/*
 * Levels up player cards by consuming other cards, and rebuilds stored players from their
 * templates. FusePlayers removes each fodder from the game state, converts its level into xp
 * through the XpTransfer table, adds that xp to the base, then grows skills once for the total
 * level gain and reports the deltas. RebalanceTeam replaces each player whose rebuilt card
 * differs; CreateRebalancedPlayer does the rebuild by replaying the xp and evolution history kept
 * in EvolutionSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using UnityEngine;
using ZendaTro.Util;

namespace ZendaTro
{
	public static class Fusion
	{
		private class AddXpParams
		{
			public double xpGiven;
			public EvolutionState evoState;
		}

		/// <summary>
		/// Returns null when the rebuilt card matches the stored one, which RebalanceTeam treats as
		/// no change.
		/// </summary>
		private static PlayerData RebalancePlayer(ApiParams apiParams, PlayerData basePlayer)
		{
			// Score the player
			PlayerData rebalancedPlayer = CreateRebalancedPlayer( apiParams.tuning, basePlayer.templateId, basePlayer.xp, basePlayer.evolutionSnapshot);

			// Give the player back his metadata props
			rebalancedPlayer._id = basePlayer._id;
			rebalancedPlayer.teamSlot = basePlayer.teamSlot;
			rebalancedPlayer.teamid = basePlayer.teamid;

			// Check new card against old
			bool isDirty = rebalancedPlayer.growthData != basePlayer.growthData;

			foreach( var skillPair in rebalancedPlayer.skills)
			{
				double delta = basePlayer.skills[skillPair.Key] - rebalancedPlayer.skills[skillPair.Key];
				if(Math.Abs(delta) > double.Epsilon)
				{
					isDirty = true;
					break;
				}
			}

			return isDirty ? rebalancedPlayer : null;
		}

		// This function is for evolution when the playerdb data is the same in both players
		public static PlayerData CreateRebalancedPlayer(ITuningData tuning, string templateId, double xp, Evolution.EvolutionSnapshot evoSnapshot)
		{
			// Create new card
			PlayerData rebalancedPlayer = tuning.playerdb.CreatePlayerInstance(templateId, null);
			PlayerData basePlayer = new PlayerData(rebalancedPlayer);

			PlayerLevelsData LevelData = tuning.playerlevels;
			PlayerCardGenData cardData = tuning.cardpacks.Cards.Player[basePlayer.rank];

			// Add Fod to Fod.
			bool didEvolve = evoSnapshot != null;
			double fodderXp = didEvolve ? evoSnapshot.xp : xp;
			double baseXp = didEvolve ? xp : 0;

			// Hackish: we want to add the fodder's xp first, THEN its evolution AND evolution xp
			// BUT we want to eval whether its evolved and store it in advance AND we don't want to have
			// another big function handling this work
			AddXpParams[] addXpList = { new AddXpParams { xpGiven = fodderXp}, new AddXpParams { xpGiven = baseXp, evoState = EvolutionState.Ace}};

			foreach( AddXpParams xpPair in addXpList)
			{
				// Should we do it, will it have no effect
				if(xpPair.xpGiven <= 0 && !(didEvolve && xpPair.evoState == EvolutionState.Ace) )
				{
					// Skips entries with no xp and no evolution to replay, such as the second
					// entry for a card that never evolved.
					continue;
				}

				// Add the evoState first
				if(xpPair.evoState == EvolutionState.Ace)
				{
					// Rebuilds the fodder as it was at evolution time, then evolves basePlayer
					// with it. This resets basePlayer.xp to zero, so the following AddXp counts
					// from zero.
					PlayerData evoBasePlayer = CreateRebalancedPlayer(tuning, evoSnapshot.fodder.templateId, evoSnapshot.fodder.xp, evoSnapshot.fodder.evoSnapshot);
					Evolution.ApplyEvolutionResultsToPlayer(tuning, basePlayer, evoBasePlayer);	
				}

				// Add xp
				int preXPLevel = basePlayer.GetLevel( LevelData);
				basePlayer.AddXp( LevelData, cardData, xpPair.xpGiven);
				int deltaLevel = basePlayer.GetLevel( LevelData) - preXPLevel;
				ApplyLevelDeltaToSkills(basePlayer, deltaLevel, cardData);
			}

			// Done!
			return basePlayer;
		}

		/// <summary>
		/// Keys are copied so gs.players can be reassigned inside the loop, and each replaced
		/// player is passed to AddDirtyDoc.
		/// </summary>
		public static void RebalanceTeam(ApiParams apiParams, GameStateData gs)
		{
			gs.InitDocs();

			List<string> keys = gs.players.Keys.ToList();

			foreach(var key in keys)
			{
				PlayerData oldPlayerData = gs.players[key];
				PlayerData newPlayerData = RebalancePlayer( apiParams, oldPlayerData);

				if(newPlayerData != null)
				{
					newPlayerData._id = oldPlayerData._id;
					apiParams.AddDirtyDoc( newPlayerData);
					gs.players[key] = newPlayerData;
				}
			}
		}

		/// <summary>
		/// Adds growth per level times levels gained, split by skill percentage: growth 100 over 50
		/// levels, delta 3 and percentage 0.2 add 2 * 3 * 0.2 = 1.2. A negative delta lowers
		/// skills.
		/// </summary>
		public static void ApplyLevelDeltaToSkills(PlayerData player, int levelDelta, PlayerCardGenData cardGenData)
		{
			List<SkillTypes> keys = player.skills.Keys.ToList();

			foreach(var key in keys)
			{
				// Get our skill percentages in the order that they're given
				double percentage = player.growthData.totalPotentialSkillGrowth / cardGenData.TotalPotentialLevels;
				percentage *= levelDelta;
				percentage *= player.skillsPercentages[key];

				player.skills[key] += percentage;
			}
		}

		public static PlayerProgressionResults FusePlayers(ApiParams apiParams, GameStateData state, PlayerData basePlayer, List<string> fodderPlayerIDs)
		{ 
			PlayerProgressionResults results = new PlayerProgressionResults();

			PlayerLevelsData LevelData = apiParams.tuning.playerlevels;

			PlayerCardGenData cardGenData = apiParams.tuning.cardpacks.Cards.Player[basePlayer.rank];

			// Copy taken before any xp is added; the level, xp and skill deltas are all measured
			// against it.
			PlayerData beforeFusionState = new PlayerData(basePlayer);

			foreach(var fodderPlayerID in fodderPlayerIDs)
			{
				PlayerData fodderPlayer = state.RemoveTransformPlayer(apiParams, fodderPlayerID, state.GetDocument<TeamData>(apiParams));

				double totalXPGiven = 0;
				int lastExperienceGiven = 0;
				// Sums the XpTransfer value for every level from 0 up to the fodder's level, and a
				// level without an entry reuses the last level that had one. With entries {0: 10,
				// 5: 50} and level 7, the sum is 10 + 4 * 10 + 50 + 2 * 50 = 200.
				for( int currentLevel = 0; currentLevel <= fodderPlayer.GetLevel( LevelData); ++currentLevel)
				{
					int xpTransferLevel = currentLevel;
					if( LevelData.XpTransfer[fodderPlayer.rank].ContainsKey( xpTransferLevel) == true)
					{
						totalXPGiven += LevelData.XpTransfer[ fodderPlayer.rank][currentLevel];
						lastExperienceGiven = currentLevel;
					}
					else
					{
						xpTransferLevel = lastExperienceGiven;
						totalXPGiven += LevelData.XpTransfer[ fodderPlayer.rank][xpTransferLevel];
					}
				}

				double xpGain = totalXPGiven;

				// Is this a evolved card?
				if( fodderPlayer.evolutionState == EvolutionState.Ace)
				{
					// apply multiplier and bonus
					xpGain *= LevelData.Bonuses[ FusionBonusTypes.EvoMultiplier];
					// For Ace fodder the sum is multiplied first and the per-rank bonus is added
					// afterwards, so the bonus itself is not multiplied.
					xpGain += LevelData.EvoBonusXpTransfer[fodderPlayer.rank];
				}

				basePlayer.AddXp( LevelData, cardGenData, xpGain);
			}

			// Skills grow once for the combined level gain of all fodder.
			int deltaLevel = basePlayer.GetLevel(LevelData) - beforeFusionState.GetLevel(LevelData);
			ApplyLevelDeltaToSkills( basePlayer, deltaLevel, cardGenData);

			// Populate results
			results.skillsDeltas = GetSkillStateDeltas( beforeFusionState.skills, basePlayer.skills);
			results.xpDelta = basePlayer.xp - beforeFusionState.xp;
			results.levelDelta = deltaLevel;
			results.success = true;

			return results;
		}

		public static SortedDictionary<SkillTypes, double> GetSkillStateDeltas(SortedDictionary<SkillTypes, double> startingSkillState, SortedDictionary<SkillTypes, double> endingSkillState)
		{
			var result = new SortedDictionary<SkillTypes, double>();
			foreach( var skillKeyPair in endingSkillState)
			{
				result.Add( skillKeyPair.Key, 0);
				result[skillKeyPair.Key] = endingSkillState[skillKeyPair.Key] - startingSkillState[skillKeyPair.Key];
			}

			return result;
		}

		/// <summary>
		/// Sums the skill, level and xp deltas and ANDs the success flags; an empty list yields
		/// success true with zero deltas.
		/// </summary>
		public static PlayerProgressionResults CombineFusionResults( List<PlayerProgressionResults> results)
		{
			var finalResult = new PlayerProgressionResults();
			finalResult.skillsDeltas = new SortedDictionary<SkillTypes, double>();
			finalResult.success = true;

			foreach( PlayerProgressionResults r in results)
			{
				foreach( var key in r.skillsDeltas)
				{
					if( !finalResult.skillsDeltas.ContainsKey(key.Key)){
						finalResult.skillsDeltas.Add(key.Key, 0.0);
					}
					finalResult.skillsDeltas[key.Key] += r.skillsDeltas[key.Key];
				}

				finalResult.levelDelta += r.levelDelta;
				finalResult.xpDelta += r.xpDelta;
				finalResult.success = finalResult.success && r.success;
			}

			return finalResult;
		}

		/// <summary>
		/// Adds each player's per-rank fusion cost one currency at a time. Evolved cards pay that
		/// cost times FusionEvolvedCostMultiplier, e.g. 100 with multiplier 2 becomes 200.
		/// </summary>
		public static CurrencyDict GetCostOfFusion( ITuningData data, List<PlayerData> playerData)
		{
			CurrencyDict totalCost = new CurrencyDict();

			for( int i = 0, ilen = playerData.Count; i < ilen; ++i)
			{
				PlayerData player = playerData[i];
				CurrencyDict cost = data.prices.PriceFusionCostPerRank[player.rank];

				foreach( var pair in cost)
				{
					int priceCost = pair.Value;

					if( player.evolutionState >= EvolutionState.Ace)
					{
						priceCost *= data.prices.FusionEvolvedCostMultiplier;
					}

					CurrencyDict alterCost = new CurrencyDict();
					alterCost.Add( pair.Key, priceCost);
					totalCost.AddCurrency( alterCost);
				}
			}

			return totalCost;
		}
	}
}
