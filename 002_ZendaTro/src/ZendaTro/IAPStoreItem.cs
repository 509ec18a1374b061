namespace ZendaTro
{
    /// <summary>
    /// An in-app purchase: the currency it gives, or a reward, and its price for reporting.
    /// </summary>
    public class IAPStoreItem
    {
        public CurrencyDict Currency;
        public LadderReward Reward;
        public double KochavaPrice;
        public string Image;
    }
}
