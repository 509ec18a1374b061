/*
 * Holds ladder reward tuning, which grants rewards once a player's count of played games reaches
 * each rule's threshold. It also keeps the per-player record of which rewards have already been
 * granted. LadderRewardData answers threshold queries over its ByNumOfPlayedGames rules.
 * LadderRewardState.RewardsByNumOfPlayedGames joins the two: it collects every reached reward,
 * skips ids already recorded, records the rest and applies them through GeneralReward. Rule keys
 * become reward ids, which ties each granted reward back to its rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    public class LadderRewardCardId
    {
        public string Id;
    }

    public class LadderRewardRandomPlayer
    {
        public SortedDictionary<ItemRank, int> Rank;
        public SortedDictionary<PlayerRole, int> Role;
    }
    public class LadderRewardCard
    {
        public LadderRewardCardId ById;
        public LadderRewardRandomPlayer Random;
    }
    public class LadderRewardCardpack
    {
        public string BundleType;
        public string PackType;
    }

    public class LadderRewardRule
    {
        public int Value;
        public string Title;
        public LadderReward Rewards;
    }

    public class LadderReward
    {
        public string Id;
        public string Title;
        public LadderRewardCard[] Cards;
        public LadderRewardCardpack CardPack; 
        public Dictionary<CurrencyType, int> Currency;
        public Dictionary<EnergyType, int> Energy;
        public Dictionary<EnergyType, int> EnergyExtension;
    }

    public class LadderRewardData
    {
        /// <summary>
        /// Collects the reward of every rule whose Value is at or below value: with thresholds 5,
        /// 10 and 20 and a value of 12, the rules for 5 and 10 match. Each matched reward gets its
        /// rule key as Id and the rule's title, written into the shared tuning object. Returns null
        /// only when rules is null; otherwise it returns a possibly empty array in dictionary
        /// order.
        /// </summary>
        private LadderReward[] FindRewards(int value, Dictionary<string, LadderRewardRule> rules)
        {
            if (null == rules) return null;

            List<LadderReward> ret = new List<LadderReward>();
            foreach(var key in rules.Keys)
            {
                var s = rules[key];
                if (value >= s.Value)
                {
                    LadderReward reward = ByNumOfPlayedGames[key].Rewards;
                    reward.Id = key;
                    reward.Title = ByNumOfPlayedGames[key].Title;

                    ret.Add(reward);
                }
            }
            return ret.ToArray();
        }

        public LadderReward[] GetRewardForNumOfPlayedGames(int numOfGames)
        {
            return FindRewards(numOfGames, ByNumOfPlayedGames);
        }

        /// <summary>
        /// Sets Ids on first use, whenever any rule still lacks one.
        /// Returns an empty sequence if ByNumOfPlayedGames is empty.
        /// </summary>
        public IEnumerable<LadderRewardRule> GetRewards()
        {
			if (ByNumOfPlayedGames.Values.Any(r => r.Rewards.Id == null))
			{
				
	            foreach(var key in ByNumOfPlayedGames.Keys)
	            {
	                var s = ByNumOfPlayedGames[key].Rewards;
	                s.Id = key;
             	    s.Title = ByNumOfPlayedGames[key].Title;
	            }
			}
			return ByNumOfPlayedGames.Values.AsEnumerable();
        }
		/// <summary>
		/// Sorts all thresholds and returns the distance to the first one not below
		/// currentPlayedGames: with thresholds 5, 10 and 20 and 7 games played, the result is 3. It
		/// returns 0 both when the count equals a threshold and when it is past the highest one.
		/// </summary>
		public int GetNumOfGamesUntilNextReward(int currentPlayedGames)
		{
			int numOfGamesUntilNextReward = 0;
			List<int> values = new List<int>();
			foreach(var key in ByNumOfPlayedGames.Keys)
			{
				values.Add(ByNumOfPlayedGames[key].Value);
			}
			values.Sort();
			
			foreach(var val in values)
			{
				if (currentPlayedGames <= val)
				{
					numOfGamesUntilNextReward = val - currentPlayedGames;
					break;
				}
			}
			return numOfGamesUntilNextReward;
		}
		public int UntilNextRewardDisplayThreshold;
		
        public Dictionary<string, LadderRewardRule> ByNumOfPlayedGames;
    }


    [JsonObject(MemberSerialization.OptIn)]
    public class LadderRewardState : Document
    {
        [JsonProperty]
        private List<string> _RewardedIDs;

        /// <summary>
        /// Adds the id only if it is absent, so the list holds each rewarded id once; IsRewarded
        /// checks it with a linear scan.
        /// </summary>
        public void AddRewardId(string rewardId)
        {
            if (false == IsRewarded(rewardId))
            {
                _RewardedIDs.Add(rewardId);
            }
        }

        public bool IsRewarded(string rewardId)
        {
            foreach (var id in _RewardedIDs)
            {
                if (id == rewardId) return true;
            }

            return false;
        }

        public LadderRewardState()
        {
            _RewardedIDs = new List<string>();
        }
        
        /// <summary>
        /// Marks each newly reached reward as granted before creating and applying it, then appends
        /// the result to rewards. Ids already recorded are skipped, so a second call with the same
        /// count grants nothing new.
        /// </summary>
        public static void RewardsByNumOfPlayedGames(GameStateData gameState, ApiParams apiParams, int numOfGames, IList<GeneralReward> rewards)
        {
            var reward = apiParams.tuning.ladderrewards.GetRewardForNumOfPlayedGames(numOfGames);

            if (null == reward) return;

            var state = gameState.GetDocument<LadderRewardState>();
            foreach (LadderReward r in reward)
            {
                if (!state.IsRewarded(r.Id))
                {
                    gameState.GetDocument<LadderRewardState>(apiParams).AddRewardId(r.Id);
                    var generalReward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, r);
                    rewards.Add(generalReward);
                }
            }
        }
    }
}
