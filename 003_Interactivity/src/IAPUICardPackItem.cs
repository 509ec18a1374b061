using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;

/// <summary>
/// Store tile for a card pack bought with game currency through the PurchaseCardPack transform.
/// When the funds are short, the transaction ends and the dialog for the missing currency opens.
/// </summary>
public class IAPUICardPackItem : IAPUIItem
{
	public string cardPackType;
	public RewardBundleTypes rewardBundleType;

	public override void PerformTransaction()
	{
		PurchaseManager.Instance.StartTransaction();

		GameStateManager gsm = Manager<GameStateManager>.Instance;
		TransformApi.PurchaseCardPackParams purchaseParams = new TransformApi.PurchaseCardPackParams();
		purchaseParams.cardPackType = cardPackType;
		InventoryItemList cards = gsm.DoTransformWithResult<InventoryItemList, TransformApi.PurchaseCardPackParams>(TransformApi.PurchaseCardPack, purchaseParams);

		if (cards == null)
		{
			PurchaseManager.Instance.FinishTransaction();

			var price = gsm.tuning.prices.CardPackStore.NewCardPackStoreItems[cardPackType].Price;
			if (price.ContainsKey(CurrencyType.Premium) && price[CurrencyType.Premium] > 0)
			{
				ModalDialogManager.Instance.ShowGoldDialog();
			}
			else
			{
				ModalDialogManager.Instance.ShowBucksDialog();
			}
			return;
		}

		GeneralReward reward = new GeneralReward();
		reward.BundleType = rewardBundleType;
		reward.PlayerCards = cards.GetAll<PlayerData>();
		PurchaseManager.Instance.CompleteTransaction(reward);
	}
}
