// Stand-in for Unibill's PurchasableItem: one item of the inventory. No store is reached, so no price is
// known and localizedPriceString is empty.
public class PurchasableItem
{
    internal PurchasableItem(string localId)
    {
        this.LocalId = localId;
        this.localizedPriceString = string.Empty;
    }

    /// <summary>The item's id in the store of the running platform.</summary>
    public string LocalId { get; private set; }

    public string localizedPriceString { get; private set; }
}
