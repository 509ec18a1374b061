/*
 * Rolls match-flow decisions from tuning data held by the game state manager: the next moment, how
 * many skills each side picks, which distinct skills, and when a moment happens. The weighted
 * rolls go through DiscretePDF on the passed random source, taking the single sample drawn. Player
 * selection and the RandomRange overloads use Unity's global generator instead. Methods that read
 * tuning assert the manager is initialized first. A difficulty level is derived from an integer
 * difference using tuning ranges, then mapped to a colour or a localized label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Interactivity;
using ZendaTro;
using UnityEngine;
using I2.Loc;
using ZendaTro.RandomExtensions;

namespace dalnevex.soccer
{
    public static class MatchFlowUtil
    {
        public enum Version {Skip, Regular};
        public const double POSITION_DEFAULT_BOOST = 1.0;
		public const double POSITION_MATCHING_BOOST = 1.05;

        /// <summary>
        /// The two easy levels map to green, average to yellow and the two hard levels to red;
        /// DifficultyLevel.Count has no entry, so indexing with it throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ZendaTro.DifficultyLevel, Color> DIFFICULTY_TO_COLOR = new Dictionary<ZendaTro.DifficultyLevel, Color>()
        {
            {ZendaTro.DifficultyLevel.VERY_EASY, Color.green},
            {ZendaTro.DifficultyLevel.EASY, Color.green},
            {ZendaTro.DifficultyLevel.AVERAGE, Color.yellow},
            {ZendaTro.DifficultyLevel.HARD, Color.red},
            {ZendaTro.DifficultyLevel.VERY_HARD, Color.red},
        };

        public static ZendaTro.MatchFlowData.Moment GetNextMoment(hhRandom random)
        {
            Debug.Assert (Manager<GameStateManager>.Initialized);

            ZendaTro.MatchFlowData matchflow = Manager<GameStateManager>.Instance.tuning.matchflow;
            return ((IRandom)random).DiscretePDF(matchflow.MomentWeights, 1)[0];
        }

        public static List<ZendaTro.PlayerData> CreateMatchFlowRoster(GameStateProxy context)
        {
            // The cast needs the lineup's players to be a List<string> at runtime, or it throws
            // InvalidCastException.
            List<string> players = (List<string>)context.userTeam.lineup.players;
            List<ZendaTro.PlayerData> validRoster = new List<ZendaTro.PlayerData>();
            for (int i = 0; i < players.Count; i++)
            {			
                // Roster order follows the lineup order.
                validRoster.Add(context.players[players[i]]);		
            }
            return validRoster;
        }

        public static void GetSkillSelectCount(hhRandom random, string opponentDifficulty, out int playerSkillCount, out int opponentSkillCount)
        {
            Debug.Assert (Manager<GameStateManager>.Initialized);

            ZendaTro.MatchFlowData matchflow = Manager<GameStateManager>.Instance.tuning.matchflow;

            // by default, both sides choose two skills
            playerSkillCount = 2;
            opponentSkillCount = 2;

            // Overrides apply only when both the user and the opponent tables have an entry for
            // this difficulty; if either is missing, both sides fall back to the single shared
            // roll below.
            if (null != matchflow.SkillCountWeightOverrides && 
                matchflow.SkillCountWeightOverrides.ContainsKey(ZendaTro.TeamType.User) &&
                matchflow.SkillCountWeightOverrides[ZendaTro.TeamType.User].ContainsKey(opponentDifficulty) &&
                matchflow.SkillCountWeightOverrides.ContainsKey(ZendaTro.TeamType.Opponent) && 
                matchflow.SkillCountWeightOverrides[ZendaTro.TeamType.Opponent].ContainsKey(opponentDifficulty))
            {
                // if there are overrides for a difficulty, take the the skill count based on the difficulty
                playerSkillCount = ((IRandom)random).DiscretePDF(matchflow.SkillCountWeightOverrides[ZendaTro.TeamType.User][opponentDifficulty], 1)[0];
                // Each side rolls separately here, so the two counts can differ.
                opponentSkillCount = ((IRandom)random).DiscretePDF(matchflow.SkillCountWeightOverrides[ZendaTro.TeamType.Opponent][opponentDifficulty], 1)[0];
            }
            else 
            {
                if (matchflow.SkillCountWeights != null)
                {
                    // otherwise, take one roll from the normal skill count roll
                    int count = ((IRandom)random).DiscretePDF(matchflow.SkillCountWeights, 1)[0];
                    playerSkillCount = count;
                    opponentSkillCount = count;				
                }
                else
                {
                    // Debug.Assert does not stop execution, so both counts stay at the default of
                    // 2.
                    Debug.Assert(false, "Unable to get skill count from tuning - default to 2 skills!");
                }
            }
        }

        public static List<SkillTypes> GetSkills(hhRandom random, int skillsToSelect)
        {
            Debug.Assert (Manager<GameStateManager>.Initialized);

            ZendaTro.MatchFlowData matchflow = Manager<GameStateManager>.Instance.tuning.matchflow;
            List<ZendaTro.SkillTypes> selectedSkills = new List<ZendaTro.SkillTypes> (skillsToSelect);

            // Each pick is redrawn until it is not already chosen, so skillsToSelect must not
            // exceed the number of distinct skills the weights can produce, or this loop never
            // ends.
            for (int i = 0; i < skillsToSelect; ++i) 
            {
                ZendaTro.SkillTypes selectedSkill = SkillTypes.INVALID;
                do 
                {
                    selectedSkill = ((IRandom)random).DiscretePDF(matchflow.SkillWeights, 1)[0];
                } while (selectedSkills.Contains (selectedSkill));
                selectedSkills.Add (selectedSkill);
            }
            // Sorting by enum value means the returned order does not reflect the draw order.
            selectedSkills.Sort();
            return selectedSkills;
        }

        public static int GetMomentTime(int momentCount, hhRandom random)
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);

            ZendaTro.MatchFlowData matchflow = Manager<GameStateManager>.Instance.tuning.matchflow;

            // momentCount indexes MomentTimes directly, so it must be a valid index into that
            // tuning table.
            GaussianParams time = matchflow.MomentTimes[momentCount];
            // Math.Round with zero digits rounds midpoints to even, so a sample of 12.5 becomes 12
            // and 13.5 becomes 14.
            return (int)Math.Round(random.Gaussian(time), 0);
        }

        public static List<ZendaTro.PlayerData> SelectPlayers(List<ZendaTro.PlayerData> availablePlayers, List<ZendaTro.PlayerRole> validPositions, int selectCount)
        {
            List<ZendaTro.PlayerData> selectedPlayers = new List<ZendaTro.PlayerData>(selectCount);
            // Redraws until the player is not yet picked and has one of the valid roles;
            // availablePlayers must hold at least selectCount such players, or the loop never
            // ends.
            for (int i = 0; i < selectCount; ++i) 
            {
                ZendaTro.PlayerData validPlayer = null;
                do 
                {
                    validPlayer = SelectPlayer(availablePlayers);
                } while (!FindIfValidPlayer(validPlayer, selectedPlayers, validPositions));
                selectedPlayers.Add (validPlayer);
            }
            return selectedPlayers;
        }
        public static ZendaTro.PlayerData SelectPlayer(List<ZendaTro.PlayerData> availablePlayers)
        {
            int numPlayers = availablePlayers.Count;
            // RandomRange includes both bounds, so the index spans 0 to Count-1.
            int index = MatchFlowUtil.RandomRange (0, numPlayers-1);
            return availablePlayers [index];
        }

        public static bool FindIfValidPlayer(ZendaTro.PlayerData p, List<ZendaTro.PlayerData> selectedPlayers, List<ZendaTro.PlayerRole> validPositions)
        {
            return !(selectedPlayers.Contains(p)) && validPositions.Contains(p.role);
        }

        public static double GetBonus(ZendaTro.PlayerData p)
        {
            return POSITION_DEFAULT_BOOST;
        }

        public static int RandomRange(int min, int max)
        {
            // Unity's int overload excludes max, so adding 1 makes it inclusive: RandomRange(0, 3)
            // returns 0, 1, 2 or 3.
            return UnityEngine.Random.Range(min, max+1);
        }

        public static double RandomRange(double min, double max)
        {
            // Both bounds are truncated and the int overload is used, so the result is a whole
            // number: RandomRange(1.7, 3.2) calls Range(1, 4) and yields 1, 2 or 3.
            return UnityEngine.Random.Range((int)min, (int)(max+1.0));
        }

		public static DifficultyLevel GetDifficultyLevel(int playerDifference, DifficultyLevel diffLevel = DifficultyLevel.Count){
			// if difflevel isn't overridden, then do the calculation
			if (diffLevel == ZendaTro.DifficultyLevel.Count) {
				if (Util.Tuning == null) { Util.RefreshTuning(); }
                
                // Entries are read as inclusive [min, max] ranges in their first two elements; if
                // ranges overlap, the last match in dictionary order wins, and if none match the
                // result stays Count.
                foreach (KeyValuePair<DifficultyLevel, List<int>> todd in Util.Tuning.DifficultyLevelRanges) {
                    List<int> ranges = todd.Value;
                    if (ranges[0] <= playerDifference && playerDifference <= ranges[1]) {
                        // Only keys whose numeric value lies from VERY_EASY through VERY_HARD are
                        // accepted; any other key is ignored even when its range matches.
                        for (int i = (int)DifficultyLevel.VERY_EASY; i <= (int)DifficultyLevel.VERY_HARD; i++) {
                            if ((int)todd.Key == i) {
                                diffLevel = todd.Key;
                            }
                        }
                    }
                }
			}
			return diffLevel;
		}

		public static string GetDifficultyLevelLoc(ZendaTro.DifficultyLevel diffLevel){
			// The term is built from the enum member name, so renaming a DifficultyLevel member
			// changes which term is looked up.
			return I2.Loc.LocalizationManager.GetTermTranslation("Card Battle/CARDBATTLE_RESULT_" + diffLevel.ToString());
		}
    }
}
