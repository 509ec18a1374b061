using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// The card packs of the store by pack type.
    /// </summary>
    public class CardPackStoreItemDict : Dictionary<string, CardPackStoreItem>
    {
    }

    /// <summary>
    /// A card pack sold for in-game currency.
    /// </summary>
    public class CardPackStoreItem
    {
        public string TitleLocKey;
        public string DescLocKey;
        public string PackImage;
        public string RewardBundleType;
        public CurrencyDict Price = new CurrencyDict();

        /// <summary>
        /// Gives the pack's price and whether the user can pay it; false for a pack the store does
        /// not sell.
        /// </summary>
        public static bool CanPurchase(UserData user, ITuningData tuning, string cardPackType, out CurrencyDict price)
        {
            price = null;
            CardPackStoreItem item;
            if (!tuning.prices.CardPackStore.NewCardPackStoreItems.TryGetValue(cardPackType, out item))
            {
                return false;
            }
            price = item.Price;
            return user.currency.balance.SufficientFunds(price);
        }
    }
}
