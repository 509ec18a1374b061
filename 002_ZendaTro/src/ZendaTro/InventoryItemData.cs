/*
 * Base for inventory documents, carrying a fixed item type that a subclass constructor sets once;
 * only members marked JsonProperty are serialized.
 */
using Newtonsoft.Json;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class InventoryItemData : Document
    {
        [JsonProperty]
        public readonly InventoryItemType inventoryItemType;

        protected InventoryItemData(InventoryItemType type)
        {
            inventoryItemType = type;
        }
    }
}
