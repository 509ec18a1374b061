/*
 * Adapts a GrabBag to IItemPool by forwarding shuffle and take calls unchanged, and serializes the
 * bag as the pool's only state.
 */
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    // This item pool gets its items from a GrabBag.
    public class GrabBagItemPool<T> : IItemPool<T>
    {
        [JsonProperty]
        GrabBag<T> bag;

        public GrabBagItemPool(GrabBag<T> bag)
        {
            this.bag = bag;
        }

        #region IItemPool implementation

        public void ShuffleItems(IRandom r)
        {
            bag.ShuffleItems(r);
        }

        public ItemRank TakeItem(T itemType)
        {
            return bag.TakeItem(itemType);
        }

        #endregion
    }
}
