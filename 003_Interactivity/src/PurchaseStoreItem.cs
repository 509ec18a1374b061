/*
 * Sets up one store tile for a currency pack. It writes the price and amount labels and the icon,
 * attaches an IAPUICurrencyItem for the item, and makes the tile's button report that item to the
 * store screen.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;
using TMPro;

public class PurchaseStoreItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI purchaseAmount;
    [SerializeField]
    private TextMeshProUGUI currencyAmount;
    [SerializeField]
    private Image currencyImage;

	[SerializeField]
	private Button button;

    private IAPUICurrencyItem IAPItem;

    public IAPUICurrencyItem Setup(UIScreen_Store store, CurrencyType type, PurchasableItem item, string purchaseAmount, IAPStoreItem goldAmount, Sprite imageSprite)
    {
        this.purchaseAmount.text = purchaseAmount;
        if (goldAmount.Currency != null)
        {
            currencyAmount.text = goldAmount.Currency[type].ToString();
        }
        // When both are set, the Reward amount wins because it is written last.
        if (goldAmount.Reward != null)
        {
            currencyAmount.text = goldAmount.Reward.Currency[type].ToString();
        }

        if (imageSprite != null)
        {
            currencyImage.sprite = imageSprite;
        }
        else
        {
            Debug.LogError("Sprite not found for iapItem: " + item);
        }

        IAPItem = this.gameObject.AddComponent<IAPUICurrencyItem>();

        // Premium packs are tagged with the Gold tab and every other currency with the
        // PremiumCurrency tab.
        IAPItem.Initialize(store, type == CurrencyType.Premium ? StoreIAPTabType.Gold : StoreIAPTabType.PremiumCurrency);
        IAPItem.item = item;

		// A listener is added on each Setup call.
		button.onClick.AddListener(() => 
        {
            store.IAPItemClicked(IAPItem);
		});

        return IAPItem;
    }
}
