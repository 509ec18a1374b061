/*
 * Merges a fodder card into a base card of the same template and turns the base into an Ace.
 * Evolve checks CanEvolePlayer against the team lineup, removes the fodder from the game state,
 * then calls ApplyEvolutionResultsToPlayer. That method records an EvolutionSnapshot and
 * recomputes the base's growth data and skills from both cards' averaged skill totals and levels.
 * Each snapshot nests the fodder's own snapshot, so a chain of past evolutions is kept for
 * Fusion.CreateRebalancedPlayer to replay.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using ZendaTro.Util;
using dortelor.tech;

namespace ZendaTro
{
	public static class Evolution
	{

		private static bool IsPlayerInLineup( PlayerData player, List<string> lineup)
		{
			foreach( string lineupPlayerId in lineup)
			{
				if(lineupPlayerId == player._id)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Allows evolution only when neither card is Ace or beyond, both share a templateId, and
		/// at most one of the two is in the lineup.
		/// </summary>
		public static bool CanEvolePlayer(PlayerData basePlayer, PlayerData fodderPlayer, List<string> lineup)
		{
			if(basePlayer.evolutionState >= EvolutionState.Ace || fodderPlayer.evolutionState >= EvolutionState.Ace)
			{
				return false;
			}

			if( basePlayer.templateId != fodderPlayer.templateId)
			{
				return false;
			}

			if( IsPlayerInLineup(fodderPlayer, lineup) && IsPlayerInLineup(basePlayer, lineup))
			{
				return false;
			}


			return true;
		}

		public static bool Evolve( ApiParams apiParams, GameStateData state, PlayerData basePlayer, PlayerData fodderPlayer)
		{
			// The check runs before the fodder is removed, so a rejected request leaves the state
			// untouched.
			if( CanEvolePlayer( basePlayer, fodderPlayer, state.team.lineup.players) == false)
			{
				return false;
			}

			state.RemoveTransformPlayer(apiParams, fodderPlayer._id, state.GetDocument<TeamData>(apiParams));
			ApplyEvolutionResultsToPlayer(apiParams.tuning, basePlayer, fodderPlayer);

			return true;
		}

		/// <summary>
		/// The snapshot is taken first, while basePlayer still has its pre-evolution xp, because xp
		/// is reset to zero further down.
		/// </summary>
		public static void ApplyEvolutionResultsToPlayer(ITuningData tuning, PlayerData basePlayer, PlayerData fodderPlayer)
		{
			// Capture Evolution State
			basePlayer.evolutionSnapshot = new EvolutionSnapshot(basePlayer, fodderPlayer);

			// Calculate Evolution Properties
			PlayerLevelsData LevelData = tuning.playerlevels;
			PlayerCardGenData cardData = tuning.cardpacks.Cards.Player[basePlayer.rank];

			double startingSkillTotal = ( fodderPlayer.GetTotalSkillPoints() + basePlayer.GetTotalSkillPoints())/2;
			// GetLevel returns int, so the sum is halved with integer division before it becomes a
			// double: levels 5 and 6 give 5, not 5.5. Dividing by TotalPotentialLevels then gives
			// a fraction of the rank's level range.
			double levelFactor = (basePlayer.GetLevel( LevelData) + fodderPlayer.GetLevel(LevelData))/2;
			levelFactor /= cardData.TotalPotentialLevels;

			// Calculate Average Starting Skill Points based on the given general growth data
			double startingPointBonus =  basePlayer.growthData.evolutionBonusHigh  - basePlayer.growthData.evolutionBonusLow;
			// Linear interpolation between the low and high bonus: low 10, high 30 and levelFactor
			// 0.5 give 10 + 20 * 0.5 = 20 extra points.
			startingPointBonus *= levelFactor;
			startingPointBonus += basePlayer.growthData.evolutionBonusLow;
			startingSkillTotal +=  startingPointBonus;

			// The same interpolation sets the potential growth that Fusion.ApplyLevelDeltaToSkills
			// later spreads across levels.
			double potentialGrowth = basePlayer.growthData.evolutionPotentialHigh - basePlayer.growthData.evolutionPotentialLow;
			potentialGrowth *= levelFactor;
			potentialGrowth += basePlayer.growthData.evolutionPotentialLow;

			// Apply Evolution Properties to Player
			basePlayer.xp = 0;
			basePlayer.growthData.totalStartingSkillPoints = startingSkillTotal;
			basePlayer.growthData.totalPotentialSkillGrowth = potentialGrowth;
			basePlayer.levelCurve = eGrowthCurveType.GrowthCurvePro;
			basePlayer.evolutionState = EvolutionState.Ace;

			// Reset the player's skill percentages based off of Evolution Curve and new Evolution Totals
			List<SkillTypes> keys = basePlayer.skills.Keys.ToList();
			foreach( var skillType in keys)
			{
				basePlayer.skills[skillType] = basePlayer.growthData.totalStartingSkillPoints * basePlayer.skillsPercentages[skillType];
			}
		}

		public static CurrencyDict GetCostOfEvolution(PricesData prices, PlayerData basePlayer)
		{
			CurrencyDict cost = prices.PriceEvolutionCostPerRank[basePlayer.rank];
			Debug.Log( "Price for rank " + basePlayer.rank + ":");
			Util.Debug.Log( "{0} Standard", cost[CurrencyType.Standard]);

			return cost;
		}


		/// <summary>
		/// Record of what went into an evolution: the fodder's inputs and the base's xp just before
		/// it was reset.
		/// </summary>
		public class EvolutionSnapshot
		{
			[JsonProperty]
			public EvolutionInput fodder;

			[JsonProperty]
			public double xp {get; private set;}

			/// <summary>
			/// The parameterless constructors give Json.NET a way to build snapshots when reading
			/// them back.
			/// </summary>
			public EvolutionSnapshot () {}

			public EvolutionSnapshot( PlayerData basePlayer, PlayerData fodderPlayer)
			{
				fodder = new EvolutionInput(fodderPlayer);
				xp = basePlayer.xp;
			}

			/// <summary>
			/// Frozen view of the fodder card. evoSnapshot carries the fodder's own earlier
			/// evolution, and the private fields are JsonProperty-marked so they are serialized
			/// too.
			/// </summary>
			public class EvolutionInput
			{
				[JsonProperty]
				public double xp {get; private set;}

				[JsonProperty]
				public string templateId {get; private set;}

				[JsonProperty]
				private double totalSkillPoints;
				[JsonProperty]
				private eGrowthCurveType levelCurve;

				[JsonProperty]
				public EvolutionSnapshot evoSnapshot {get; private set;}

				public EvolutionInput () {}

				public EvolutionInput( PlayerData player)
				{
					templateId = player.templateId;
					totalSkillPoints = player.GetTotalSkillPoints();
					levelCurve = player.levelCurve;
					xp = player.xp;
					evoSnapshot = player.evolutionSnapshot;
				}

				public double GetTotalSkillPoints() { return totalSkillPoints; }
				public int GetLevel(PlayerLevelsData levelsData) { return levelsData.GetLevel( levelCurve, xp); }
			}
		}
	}
}
