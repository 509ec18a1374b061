/*
 * Keeps inventory items in insertion order and lets callers merge lists, filter by subtype and
 * take items from the front.
 */
using System.Collections.Generic;

namespace ZendaTro
{
    public class InventoryItemList
    {
        List<InventoryItemData> _list = new List<InventoryItemData>();

        /// <summary>
        /// Appends the other list's items in order, so the same item objects end up in both lists.
        /// </summary>
        public void Add(InventoryItemList otherList)
        {
            foreach (var item in otherList._list) 
            {
                _list.Add(item);
            }
        }


        public void Add<T>(T item) where T : InventoryItemData
        {
            _list.Add(item);
        }


        /// <summary>
        /// Returns a new list of the items that are T or derived from T, in stored order; changing
        /// that list does not affect this one.
        /// </summary>
        public List<T> GetAll<T>()
            where T : InventoryItemData
        {
            List<T> list = new List<T>();

            foreach(InventoryItemData item in _list)
            {
                T match = item as T;

                if (match != null)
                {
                    list.Add(match);
                }
            }

            return list;
        }

        /// <summary>
        /// Removes and returns the oldest item, or null when the list is empty.
        /// </summary>
        public InventoryItemData pop()
        {
            if (_list.Count > 0)
            {
                var front = _list[0];
                _list.RemoveAt(0);
                return front;
            }
            return null;
        }

        public int Count()
        {
            return _list.Count;
        }
    }
}
