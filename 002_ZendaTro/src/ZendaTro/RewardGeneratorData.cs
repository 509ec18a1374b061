using System.Collections.Generic;
using dortelor.tech;
using ZendaTro.RandomExtensions;

namespace ZendaTro
{
    /// <summary>
    /// Post-match rewards of one reward class: how many cards each result wins, and the odds and
    /// tables for each result.
    /// </summary>
    public class RewardGeneratorData
    {
        public Dictionary<MatchResult, int> CardsWon = new Dictionary<MatchResult, int>();
        public Dictionary<MatchResult, int> BonusCardsWon = new Dictionary<MatchResult, int>();
        public ResultRewardData Win = new ResultRewardData();
        public ResultRewardData Draw = new ResultRewardData();
        public ResultRewardData Loss = new ResultRewardData();

        /// <summary>
        /// The rewards for one match result. A card's rank is drawn from the rank weights, then its
        /// role and template at random from the player database; currency amounts are normal
        /// draws.
        /// </summary>
        public class ResultRewardData
        {
            /// <summary>
            /// Chance, from 0 to 1, of bonus cards.
            /// </summary>
            public double BonusChance;
            /// <summary>
            /// Chance, from 0 to 1, of bonus currency.
            /// </summary>
            public double CurrencyBonusChance;
            public ItemRanksDict<int> PlayerRanksDistribution = new ItemRanksDict<int>();
            public ItemRanksDict<int> BonusPlayerRanksDistribution = new ItemRanksDict<int>();
            public Dictionary<CurrencyType, GaussianParams> Currency = new Dictionary<CurrencyType, GaussianParams>();
            public Dictionary<CurrencyType, GaussianParams> BonusCurrency = new Dictionary<CurrencyType, GaussianParams>();

            public bool RewardBonus(hhRandom random)
            {
                return random.NextDouble() < BonusChance;
            }

            public bool RewardCurrnecyBonus(hhRandom random)
            {
                return random.NextDouble() < CurrencyBonusChance;
            }

            public PlayerData GeneratePlayerData(hhRandom random, PlayerDBData playerDictionary)
            {
                return GeneratePlayer(random, playerDictionary, PlayerRanksDistribution);
            }

            public PlayerData GenerateBonusPlayerData(hhRandom random, PlayerDBData playerDictionary)
            {
                return GeneratePlayer(random, playerDictionary, BonusPlayerRanksDistribution);
            }

            /// <summary>
            /// 0 for a currency the result gives none of.
            /// </summary>
            public int GenerateRandomCurrency(hhRandom random, CurrencyType type)
            {
                return Amount(random, Currency, type);
            }

            public int GenerateRandomBonusCurrecy(hhRandom random, CurrencyType type)
            {
                return Amount(random, BonusCurrency, type);
            }

            static int Amount(hhRandom random, Dictionary<CurrencyType, GaussianParams> amounts, CurrencyType type)
            {
                GaussianParams p;
                if (amounts == null || !amounts.TryGetValue(type, out p))
                {
                    return 0;
                }
                return (int)random.Gaussian(p);
            }

            /// <summary>
            /// The card gets the DUMMY id; the caller gives it its own.
            /// </summary>
            static PlayerData GeneratePlayer(hhRandom random, PlayerDBData playerDictionary, ItemRanksDict<int> ranks)
            {
                ItemRank rank = random.DiscretePDF<ItemRank>(ranks, 1)[0];
                SortedDictionary<PlayerRole, List<string>> byRole = playerDictionary.ByRank[rank];
                List<PlayerRole> roles = new List<PlayerRole>(byRole.Keys);
                PlayerRole role = random.Choice<PlayerRole>(roles);
                string templateId = random.Choice<string>(byRole[role]);
                return playerDictionary.CreatePlayerInstance(templateId, null);
            }
        }
    }
}
