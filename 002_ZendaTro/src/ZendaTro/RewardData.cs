/*
 * Defines the reward kinds: a base record that carries the reward's type and source, and one
 * subclass for each kind with its payload (currency amounts, an energy increment, generated cards,
 * a pack type or a player template id). RewardDataDict keys rewards by string.
 */
using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// A reward to give; RewardType tells which subclass holds it.
    /// </summary>
    public class RewardData
    {
        public RewardType RewardType;
        public string RewardSource;
    }

    public class RewardDataDict : Dictionary<string, RewardData>
    {
    }

    public class CurrencyRewardData : RewardData
    {
        public CurrencyDict Reward;
    }

    public class EnergyRewardData : RewardData
    {
        public EnergyReward Reward = new EnergyReward();

        public class EnergyReward
        {
            public EnergyType EnergyType;
            /// <summary>
            /// Amount added to the energy of EnergyType.
            /// </summary>
            public int EnergyIncrement;
        }
    }

    public class CardsRewardData : RewardData
    {
        public List<CardReward> Reward = new List<CardReward>();

        /// <summary>
        /// One card, generated from pack data.
        /// </summary>
        public class CardReward
        {
            public CardTypes CardType;
            /// <summary>
            /// Pack generation settings the card is drawn from.
            /// </summary>
            public CardPackGenData GenData;
        }
    }

    public class CardPackRewardData : RewardData
    {
        public string PackType;
    }

    public class PlayerRewardData : RewardData
    {
        public string TemplateId;
    }
}
