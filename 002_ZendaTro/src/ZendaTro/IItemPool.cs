using dortelor.tech;

namespace ZendaTro
{
    /// <summary>
    /// Hands out item ranks by item type; ShuffleItems must run before the first TakeItem.
    /// </summary>
    public interface IItemPool<T>
    {
        void ShuffleItems(IRandom r);
        ItemRank TakeItem(T itemType);
    }
}
