/*
 * Represents one grant of rewards and carries it through two steps: building it and applying it to
 * a player. CreateFromLadderReward turns ladder tuning into a concrete reward, resolving random
 * player cards and the card pack name at that moment. Apply then credits currency, inventory, card
 * packs and energy on the user's documents taken from the game state.
 * CreateAndApplyFromLadderReward chains the two, and ToString renders a one-line summary.
 */
using System.Collections.Generic;
using System.Text;
using dortelor.tech;
using Newtonsoft.Json;

namespace ZendaTro
{
    public class GeneralReward
    {
        /// <summary>
        /// Currency, Energy and EnergyExtension are assigned by reference, so the new reward shares
        /// those dictionaries with the tuning LadderReward; changing one changes the other.
        /// </summary>
        public static GeneralReward CreateFromLadderReward(ApiParams apiParams, GameStateData gameState, LadderReward reward)
        {
			var userData	= gameState.GetDocument<UserData>(apiParams);

            var ret = new GeneralReward();

            ret.Id = reward.Id;
            ret.Title = reward.Title;

            ret.Currency = reward.Currency;
            ret.Energy = reward.Energy;
            ret.EnergyExtension = reward.EnergyExtension;

            ret.PlayerCards = new List<PlayerData>();
            if (null != reward.Cards)
            {
                foreach (var card in reward.Cards)
                {
                    // A card either names a fixed player by id or describes a random draw. When
                    // the id lookup returns null the card adds nothing, so PlayerCards can end up
                    // shorter than Cards.
                    if (null != card.ById)
                    {
                        JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
                            var p = PlayerInfo.CreatePlayerFromDB(apiParams, card.ById.Id);
						if(p != null)
						{
                            ret.PlayerCards.Add(p);						
						}

                    }
                    else
                    {
                        // Rank and role are each drawn once from their weight tables through
                        // DiscretePDF, taking the single result; the two draws are independent.
                        var rank = apiParams.r.DiscretePDF<ItemRank>(card.Random.Rank, 1)[0];
                        var role = apiParams.r.DiscretePDF<PlayerRole>(card.Random.Role, 1)[0];

                        var p = PlayerInfo.CreatePlayerFromDB(apiParams, gameState, role, rank);
                        ret.PlayerCards.Add(p);
                    }
                }
            }

			// A card pack is read only when CardPack is set and PackType is not empty. PackType
			// must be a name in GeneralRewardCardPackType, since Enum.Parse throws
			// ArgumentException for any other text.
			if(reward.CardPack != null && reward.CardPack.PackType != string.Empty)
			{
				if(!string.IsNullOrEmpty(reward.CardPack.PackType))
				{
					ret.CardPackType = (GeneralRewardCardPackType)System.Enum.Parse(typeof(GeneralRewardCardPackType), reward.CardPack.PackType);
				}
				if(!string.IsNullOrEmpty(reward.CardPack.BundleType))
				{
					// BundleType is looked up by its string key in the pricing tuning, and only
					// when the pack check above has passed.
					ret.BundleType = apiParams.tuning.prices.RewardBundleTypes[reward.CardPack.BundleType];
				}
            }


            return ret;
        }

        /// <summary>
        /// Does nothing for a null reward. Otherwise each non-null part is granted in a fixed
        /// order: currency, bonus currency, template cards, player cards, bonus player cards, card
        /// pack, energy, then energy maximums. BundleType, the trophy fields and the kit lists are
        /// not acted on here.
        /// </summary>
        public static void Apply(ApiParams apiParams, GameStateData gameState, GeneralReward reward)
        {
            if (null != reward)
            {
				var userData	= gameState.GetDocument<UserData>(apiParams);
                if (null != reward.Currency)
                {
                    // Entries are copied into a fresh CurrencyDict before AddToBalance; the two
                    // currency blocks pass different analytics source labels.
                    CurrencyDict currency = new CurrencyDict();
                    foreach (var c in reward.Currency.Keys)
                    {
                        currency[c] = reward.Currency[c];
                    }
                    userData.currency.AddToBalance(gameState._id, currency, true, CurrencyData.AnalyticsEventSource("ApplyGeneralRewardsToUser - Currency", null));
                }

                if (null != reward.BonusCurrency)
                {
                    CurrencyDict currency = new CurrencyDict();
                    foreach (var c in reward.BonusCurrency.Keys)
                    {
                        currency[c] = reward.BonusCurrency[c];
                    }
                    userData.currency.AddToBalance(gameState._id, currency, true, CurrencyData.AnalyticsEventSource("ApplyGeneralRewardsToUser - Bonus Currency", null));
                }

                if (null != reward.TemplateCardIDs)
                {
                    foreach (var c in reward.TemplateCardIDs)
                    {
                        // Each template id is turned into a player instance through the player
                        // database, then added to the inventory like the ready-made cards below.
                        var p = apiParams.tuning.playerdb.CreatePlayerInstance(c, apiParams);
                        gameState.AddTransformPlayerDataToInventory(apiParams, p);
                    }
                }

                if (null != reward.PlayerCards)
                {
                    foreach (var p in reward.PlayerCards)
                    {
                        gameState.AddTransformPlayerDataToInventory(apiParams, p);
                    }
                }

                if (null != reward.BonusPlayerCards)
                {
                    foreach (var p in reward.BonusPlayerCards)
                    {
                        gameState.AddTransformPlayerDataToInventory(apiParams, p);
                    }
                }

				// CardPackType starts as Invalid, so a pack is generated only when a real pack
				// type was set; the enum's name is passed as the pack key.
				if (reward.CardPackType != GeneralRewardCardPackType.Invalid)
				{
					CardGen.GenerateCardPack(apiParams, gameState, reward.CardPackType.ToString());
				}

                if (null != reward.Energy)
                {
                    foreach (var energyType in reward.Energy.Keys)
                    {
                        // Energy amounts raise the current level of each listed energy type, while
                        // EnergyExtension below raises that type's maximum instead.
                        userData.GetEnergyByType(energyType).IncrementEnergyLevel(apiParams, reward.Energy[energyType], false);
                    }
                }

                if (null != reward.EnergyExtension)
                {
                    foreach (var energyType in reward.EnergyExtension.Keys)
                    {
                        userData.GetEnergyByType(energyType).IncrementMaxEnergy(apiParams, reward.EnergyExtension[energyType], false);
                    }
                }
            }
        }

        public static GeneralReward CreateAndApplyFromLadderReward(ApiParams apiParams, GameStateData gameState, LadderReward reward)
        {            
            // Creation comes first, so the random card draws are fixed in the returned object
            // before they are granted.
            var ret = CreateFromLadderReward(apiParams, gameState, reward);
            
            Apply(apiParams, gameState, ret);
            
            return ret;
        }

        public static void Apply(ApiParams apiParams, GameStateData gameState, List<GeneralReward> reward)
        {
            for (int i = 0, sz = reward.Count; i < sz; ++i)
            {
                Apply(apiParams, gameState, reward[i]);
            }
        }

        public override string ToString()
        {
            // The text starts with Title and every part appends its own separator. A reward titled
            // "Win" with 5 Premium currency reads "Win: Currency: Type: Premium, Amount: 5". Bonus
            // currency, bonus cards, the card pack and trophy data are left out of the summary.
            StringBuilder s = new StringBuilder(Title);

            if (null != Currency)
                foreach (var currencyType in Currency.Keys)
                {
                    s.Append(string.Format(": Currency: Type: {0}, Amount: {1}", currencyType.ToString(), Currency[currencyType]));
                }

            if (null != Energy)
                foreach (var energy in Energy.Keys)
                {
                    s.Append(string.Format(", Energy: Type: {0}, Amount: {1}", energy.ToString(), Energy[energy]));
                }

            if (null != EnergyExtension)
                foreach (var energy in EnergyExtension.Keys)
                {
                    s.Append(string.Format(", Energy Extension: Type: {0}, Amount: {1}", energy.ToString(), EnergyExtension[energy]));
                }

            if (null != PlayerCards)
                foreach (var p in PlayerCards)
                {
                    s.Append(string.Format(", Player: Name:{0}, Lastname:{1}, Role:{2}, Rank:{3}", p.firstName
                        , p.lastName, p.role, p.rank));
                }

            if (null != TemplateCardIDs)
                foreach (var c in TemplateCardIDs)
                {
                    s.Append(string.Format(", TemplateID: {0}", c));
                }

            if (null != KitPatterns)
                foreach (var c in KitPatterns)
                {
                    s.Append(string.Format(", KitPattern: {0}", c));
                }

            if (null != KitPalettes)
                foreach (var c in KitPalettes)
                {
                    s.Append(string.Format(", KitPalette: {0}", c));
                }

            return s.ToString();
        }


        public static GeneralReward CreatePremium(int p)
        {
            // Builds a reward holding only premium currency: CreatePremium(50) has Currency
            // {Premium: 50} and every other field at its default, so Apply credits just that
            // amount.
            return new GeneralReward { Currency = new Dictionary<CurrencyType, int> { { CurrencyType.Premium, p } } };
        }

        public string Id;
        public string Title;
        public Dictionary<CurrencyType, int> Currency;
        public Dictionary<CurrencyType, int> BonusCurrency;
        public Dictionary<EnergyType, int> Energy;
        public Dictionary<EnergyType, int> EnergyExtension;
		public GeneralRewardCardPackType CardPackType = GeneralRewardCardPackType.Invalid;
        public List<PlayerData> PlayerCards;
        public List<PlayerData> BonusPlayerCards;
        public RewardBundleTypes BundleType;
        public TrophyRewardType TrophyType;
        public string TrophyModelName;
        public ColorData TrophyModelPrimaryColor;
        public ColorData TrophyModelSecondaryColor;
        public bool IsBonusIncluded;
        public List<string> TemplateCardIDs;
        public List<string> KitPatterns;
        public List<string> KitPalettes;
    }

}
