/// <summary>
/// Store tile that plays a rewarded video for its currency. Nothing is bought here, so the store's
/// transaction ends at once; the video's reward arrives on its own.
/// </summary>
public class IAPUIRewardedVideoItem : IAPUIItem
{
	public string RewardType { get; set; }

	public override void PerformTransaction()
	{
		RewardedVideoManager.Instance.ShowVideo(RewardType);
		PurchaseManager.Instance.FinishTransaction();
	}
}
