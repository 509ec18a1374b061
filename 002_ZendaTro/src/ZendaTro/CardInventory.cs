/*
 * Holds a team's card inventory as one list of string identifiers per InventoryItemType,
 * serialized opt-in so only items is written. The constructor creates a list for every enum value
 * below Count, so each typed accessor below finds its key on a newly built inventory.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CardInventory
    {
        [JsonProperty]
        public System.Collections.Generic.Dictionary<InventoryItemType, System.Collections.Generic.List<string>> items { get; internal set; }
        public CardInventory()
        {
            items = new System.Collections.Generic.Dictionary<InventoryItemType, System.Collections.Generic.List<string>>();
            // Relies on InventoryItemType values running from 0 up to Count; a type outside that
            // range gets no list, and reading it would miss its key.
            for(int i = 0; i < (int)InventoryItemType.Count; ++i)
            {
                items[(InventoryItemType)i] = new System.Collections.Generic.List<string>();
            }
        }

        public System.Collections.Generic.List<string> players { get { return items[InventoryItemType.Player]; } }
        public System.Collections.Generic.List<string> boosts { get { return items[InventoryItemType.Boost]; } }
        public System.Collections.Generic.List<string> evoItems { get { return items[InventoryItemType.Evolution]; } }
        public System.Collections.Generic.List<string> abilities { get { return items[InventoryItemType.Ability]; } }
    }
}
