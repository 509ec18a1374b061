/*
 * Fills a store panel that pairs a single card pack with an optional multi-pack and makes each one
 * purchasable. InitializeData localizes titles and descriptions, shows premium prices, attaches an
 * IAPUICardPackItem to each item object and stores the screen. The Purchase methods then hand
 * those items to the store's click handler. The multi half is hidden when its key is empty or
 * absent from cardDict.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZendaTro;
using I2.Loc;

public class JoinedCardPack : MonoBehaviour
{ 
    /// <summary>
    /// Prefix for localization terms: a TitleLocKey of X becomes the term Store Items/X.
    /// </summary>
    const string storeTerm = "Store Items/";

    [SerializeField]
    TextMeshProUGUI mainTitle;

    [SerializeField]
    TextMeshProUGUI mainDesc;

    [SerializeField]
    TextMeshProUGUI singleTitle;

    [SerializeField]
    TextMeshProUGUI singleDesc;

    [SerializeField]
    TextMeshProUGUI singleCost;

    [SerializeField]
    GameObject singleItem;

    [SerializeField]
    TextMeshProUGUI multiTitle;

    [SerializeField]
    TextMeshProUGUI multiDesc;

    [SerializeField]
    TextMeshProUGUI multiCost;

    [SerializeField]
    GameObject multiItem;

    [SerializeField]
    Image cardSprite;

    UIScreen_Store store;

    IAPUICardPackItem single;
    IAPUICardPackItem multi;

    public void InitializeData(CardPackJoinedData packData, CardPackStoreItemDict cardDict, UIScreen_Store store)
    {
        mainTitle.text = LocalizationManager.GetTermTranslation(storeTerm+packData.TitleLocKey);
        mainDesc.text = LocalizationManager.GetTermTranslation(storeTerm+packData.DescLocKey);

        var gsp = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance
            .GetGameStateProxy(TeamType.User);

        // A single key missing from cardDict logs an error and returns before any item component
        // is added or the store reference is kept.
        if (!cardDict.ContainsKey(packData.Single))
        {
            Debug.LogError("Key doesn't exist in tuning! " + packData.Single);
            return;
        }

        singleTitle.text = LocalizationManager.GetTermTranslation(storeTerm + cardDict[packData.Single].TitleLocKey);
        singleDesc.text = LocalizationManager.GetTermTranslation(storeTerm + cardDict[packData.Single].DescLocKey);
        singleCost.text = cardDict[packData.Single].Price[CurrencyType.Premium].ToString();

        // Each half gets its own IAPUICardPackItem. It records the pack key and the reward bundle
        // found in the user's price tuning under the pack's RewardBundleType.
        single = singleItem.AddComponent<IAPUICardPackItem>();
        single.Initialize(store, StoreIAPTabType.CardPacks);
        single.cardPackType = packData.Single;
        single.rewardBundleType = gsp.tuning.prices.RewardBundleTypes[cardDict[packData.Single].RewardBundleType];

        if (!string.IsNullOrEmpty(packData.Multi) && cardDict.ContainsKey(packData.Multi))
        {
            multiTitle.text = LocalizationManager.GetTermTranslation(storeTerm+cardDict[packData.Multi].TitleLocKey);
            multiDesc.text = LocalizationManager.GetTermTranslation(storeTerm+cardDict[packData.Multi].DescLocKey);
            multiCost.text = cardDict[packData.Multi].Price[CurrencyType.Premium].ToString();

            multi = multiItem.AddComponent<IAPUICardPackItem>();
            multi.Initialize(store, StoreIAPTabType.CardPacks);
            multi.cardPackType = packData.Multi;
            multi.rewardBundleType = gsp.tuning.prices.RewardBundleTypes[cardDict[packData.Multi].RewardBundleType];
        }
        else
        {
            multiItem.SetActive(false);
        }

        if (cardSprite != null)
        {
            // The art always comes from the single pack's PackImage in the IAPparts atlas.
            Sprite sprite = SpriteAtlasResolver.GetSprite("IAPparts", cardDict[packData.Single].PackImage);
            cardSprite.sprite = sprite;
        }

        this.store = store;
    }

    public void TutorialPurchase(string cardPackType)
    {
        // Swaps in the tutorial pack type only for the click call and restores it afterwards, so
        // the panel's own pack is unchanged once IAPItemClicked returns.
        var originalType = single.cardPackType;
        single.cardPackType = cardPackType;
        PurchaseSingle();
        single.cardPackType = originalType;
    }

    public void PurchaseSingle()
    {
        store.IAPItemClicked(single);
    }

    public void PurchaseMulti()
    {
        store.IAPItemClicked(multi);
    }
}
