/// <summary>
/// Store tile that opens the offer wall for its currency. Nothing is bought here, so the store's
/// transaction ends at once.
/// </summary>
public class IAPUIOfferWallItem : IAPUIItem
{
	public string RewardType { get; set; }

	public override void PerformTransaction()
	{
		OfferWallManager.Instance.ShowOfferWall(RewardType);
		PurchaseManager.Instance.FinishTransaction();
	}
}
