// Stand-in for Unibill's PurchaseEvent: a completed purchase and its receipt.
public class PurchaseEvent
{
    internal PurchaseEvent(PurchasableItem purchasedItem, string receipt)
    {
        this.PurchasedItem = purchasedItem;
        this.Receipt = receipt;
    }

    public PurchasableItem PurchasedItem { get; private set; }

    public string Receipt { get; private set; }
}
