using System;
using System.Collections.Generic;
using ZendaTro.RandomExtensions;

namespace ZendaTro
{
    /// <summary>
    /// The "rewardgenerator" tuning section: the post-match reward tables by reward class, and the
    /// rewarded video settings.
    /// </summary>
    public class RewardGeneratorTuningData
    {
        /// <summary>
        /// A match's reward class; an opponent difficulty names one of these exactly.
        /// </summary>
        public enum RewardClass
        {
            Undefined = -1,
            NoReward = 0,
            BaseReward,
            Middle,
            Random,
            Amateur,
            Pro,
            Beginner,
        }

        public Dictionary<RewardClass, RewardGeneratorData> Generators = new Dictionary<RewardClass, RewardGeneratorData>();

        /// <summary>
        /// Weights of the premium amounts a rewarded video can give, by amount.
        /// </summary>
        public SortedDictionary<int, int> EarnRewardsCurrencyProbabilities = new SortedDictionary<int, int>();
        public GaussianParams EarnRewardsVideoRandom;
        public int EarnRewardsVideoFirstGame;
        public bool ForceVideoAfter;
        public int MaxOptimisticVideos;

        /// <summary>
        /// Throws for a difficulty that is not a RewardClass name.
        /// </summary>
        public RewardClass GetRewardClassForDifficulty(string difficulty)
        {
            return (RewardClass)Enum.Parse(typeof(RewardClass), difficulty);
        }

        /// <summary>
        /// Throws for a class with no table.
        /// </summary>
        public RewardGeneratorData GetRewardGeneratorForDifficulty(RewardClass rewardClass)
        {
            return Generators[rewardClass];
        }
    }
}
