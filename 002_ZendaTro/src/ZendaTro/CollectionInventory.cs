/*
 * A persisted document that holds a list of string ids. Add ignores an id that is already present,
 * so the list has no duplicates, and GetItems returns the stored list itself.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace ZendaTro
{
    public class CollectionInventory : Document
    {
        [JsonProperty]
        List<string> items;

        public CollectionInventory()
        {
            items = new List<string>();
        }

        public void Add(string id)
        {
            if(!items.Contains(id))
            {
                items.Add(id);
            }
        }

        public bool Exists(string id)
        {
            return items.Contains(id);
        }

        public IList<string> GetItems()
        {
            return items;
        }
    }
}
