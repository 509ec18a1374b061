using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// The in-app store of one billing platform, by kind of item.
    /// </summary>
    public class IAPStoreDataDict : Dictionary<IAPStoreItemType, IAPStoreData>
    {
    }

    public class IAPStoreData
    {
        /// <summary>
        /// Platform product id to IAPStoreItems key.
        /// </summary>
        public Dictionary<string, string> IdToItemNameMap = new Dictionary<string, string>();
        /// <summary>
        /// Product ids in the order the store shows them.
        /// </summary>
        public List<string> ItemsOrder = new List<string>();

        /// <summary>
        /// The product id of an item, or null when the store does not sell it.
        /// </summary>
        public string ItemNameToId(string itemName)
        {
            foreach (var pair in IdToItemNameMap)
            {
                if (pair.Value == itemName)
                {
                    return pair.Key;
                }
            }
            return null;
        }
    }
}
