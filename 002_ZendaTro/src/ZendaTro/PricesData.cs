using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// The "prices" tuning section: energy, stores, purchase bonuses and the costs of card
    /// actions.
    /// </summary>
    public class PricesData
    {
        /// <summary>
        /// Largest allowed gap, in seconds, between a client's clock and the server's.
        /// </summary>
        public double EnergyBaseTimeTolerance;
        public Dictionary<EnergyType, EnergyTuningData> Energy = new Dictionary<EnergyType, EnergyTuningData>();
        /// <summary>
        /// The balance a new team starts with.
        /// </summary>
        public CurrencyDict NewTeamCurrency = new CurrencyDict();
        public EnergyStoreData EnergyStore = new EnergyStoreData();
        public CardPackStoreData CardPackStore = new CardPackStoreData();
        /// <summary>
        /// Stores by billing platform.
        /// </summary>
        public Dictionary<string, IAPStoreDataDict> IAPStores = new Dictionary<string, IAPStoreDataDict>();
        public Dictionary<string, IAPStoreItem> IAPStoreItems = new Dictionary<string, IAPStoreItem>();
        public PurchaseBonusesData PurchaseBonuses = new PurchaseBonusesData();
        public Dictionary<string, RewardBundleTypes> RewardBundleTypes = new Dictionary<string, RewardBundleTypes>();
        /// <summary>
        /// Revenue per reward unit, by reward type and then vendor.
        /// </summary>
        public Dictionary<string, Dictionary<string, float>> ThirdPartyRewardConversionRates = new Dictionary<string, Dictionary<string, float>>();
        /// <summary>
        /// Amount a rewarded video gives, by provider and then reward type.
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> RewardedVideoProvidersAmountOverrides = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// The developer's share of a purchase, by store.
        /// </summary>
        public Dictionary<string, double> RevenueSplit = new Dictionary<string, double>();
        public Dictionary<ItemRank, CurrencyDict> PriceFusionCostPerRank = new Dictionary<ItemRank, CurrencyDict>();
        public Dictionary<ItemRank, CurrencyDict> PriceEvolutionCostPerRank = new Dictionary<ItemRank, CurrencyDict>();
        public int FusionEvolvedCostMultiplier = 1;
        /// <summary>
        /// What selling a card gives back, by item type and then rank.
        /// </summary>
        public Dictionary<InventoryItemType, ItemRanksDict<CurrencyDict>> GrindCardValue = new Dictionary<InventoryItemType, ItemRanksDict<CurrencyDict>>();

        /// <summary>
        /// Throws when the type has no tuning.
        /// </summary>
        public EnergyTuningData GetEnergyByType(EnergyType type)
        {
            return Energy[type];
        }

        public class EnergyStoreData
        {
            /// <summary>
            /// By energy change type, e.g. "GameEnergy_Refill".
            /// </summary>
            public Dictionary<string, EnergyStoreItem> StoreItems = new Dictionary<string, EnergyStoreItem>();
        }

        public class EnergyStoreItem
        {
            public CurrencyDict Price = new CurrencyDict();
        }

        public class CardPackStoreData
        {
            public CardPackStoreItemDict NewCardPackStoreItems = new CardPackStoreItemDict();
            /// <summary>
            /// The packs as the store lists them, a single pack beside its multi pack.
            /// </summary>
            public List<CardPackJoinedData> PackItemsOrder = new List<CardPackJoinedData>();
        }

        public class PurchaseBonusesData
        {
            public Dictionary<string, PurchaseBonus> Bonuses = new Dictionary<string, PurchaseBonus>();
            /// <summary>
            /// Keys of Bonuses, in the order they are offered.
            /// </summary>
            public List<string> ActiveBonuses = new List<string>();
        }
    }
}
