/*
 * Serves item ranks by a random draw from a per-type distribution rather than from stored items.
 * ShuffleItems only stores the random source, so it must be called before TakeItem.
 */
using dortelor.tech;
using ZendaTro.Util;

namespace ZendaTro
{
    public class ItemRanksPDFPool : IItemPool<PlayerType>
    {
        IRandom r;

        hhSortedDictionary<PlayerType, ItemRanksDict<int>> dict = new hhSortedDictionary<PlayerType, ItemRanksDict<int>>();

        public ItemRanksPDFPool ()
        {
        }

        // Adds a distribution function for a particular key.
        public void AddDist(PlayerType key, ItemRanksDict<int> dists)
        {
            dict.Add(key, dists);
        }

        public void ShuffleItems(dortelor.tech.IRandom r)
        {
            this.r = r;
        }

        /// <summary>
        /// Asks DiscretePDF for one draw from the distribution registered for itemType and returns
        /// that single result.
        /// </summary>
        public ItemRank TakeItem(PlayerType itemType)
        {
            return r.DiscretePDF<ItemRank>(dict[itemType], 1)[0];
        }
    }
}
