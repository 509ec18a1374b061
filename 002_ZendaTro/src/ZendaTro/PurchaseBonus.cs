using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// A bonus given with purchases of some store items; MaxRedemptions 0 means no limit. Name is
    /// set from its key when it is looked up.
    /// </summary>
    public class PurchaseBonus
    {
        public string Name;
        public string Type;
        public int MaxRedemptions;
        /// <summary>
        /// By IAPStoreItems key.
        /// </summary>
        public Dictionary<string, BonusReward> BonusRewards = new Dictionary<string, BonusReward>();
    }
}
