using System;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;

/// <summary>
/// Runs one store transaction at a time. A billing item goes to the billing plugin (Unibiller); its
/// answer comes back through the plugin's callbacks, and a paid item is credited through the
/// PurchaseCurrency transform. A store tile that completes its purchase itself (card packs) or
/// only opens something (videos, offer wall, bonus info) ends the transaction with
/// CompleteTransaction or FinishTransaction.
/// </summary>
public class PurchaseManager : Manager<PurchaseManager>
{
    public event Action<GeneralReward> onPurchased;
    public event Action onFailed;
    public event Action onCancelled;
    public event Action onFinished;

    /// <summary>
    /// True from StartTransaction until the transaction is paid, fails or is finished.
    /// </summary>
    public bool TranscationPending { get; private set; }

    public override void Init()
    {
        Unibiller.onPurchaseCompleteEvent += OnPurchaseComplete;
        Unibiller.onPurchaseFailed += OnPurchaseFailed;
    }

    public override void OnDestroy()
    {
        Unibiller.onPurchaseCompleteEvent -= OnPurchaseComplete;
        Unibiller.onPurchaseFailed -= OnPurchaseFailed;
    }

    /// <summary>
    /// Marks a transaction under way without asking the billing plugin for anything.
    /// </summary>
    public void StartTransaction()
    {
        TranscationPending = true;
    }

    public void StartTransaction(PurchasableItem item)
    {
        StartTransaction();
        Unibiller.initiatePurchase(item);
    }

    /// <summary>
    /// Ends the transaction with a reward the caller has already applied.
    /// </summary>
    public void CompleteTransaction(GeneralReward reward)
    {
        TranscationPending = false;
        if (onPurchased != null)
        {
            onPurchased(reward);
        }
    }

    /// <summary>
    /// Ends the transaction with nothing bought.
    /// </summary>
    public void FinishTransaction()
    {
        TranscationPending = false;
        if (onFinished != null)
        {
            onFinished();
        }
    }

    private void OnPurchaseComplete(PurchaseEvent purchaseEvent)
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        string billingPlatform = Unibiller.BillingPlatform.ToString();
        string bundleId = purchaseEvent.PurchasedItem.LocalId;
        IAPStoreDataDict iapStore = gsm.tuning.prices.IAPStores[billingPlatform];

        // The item's store type is the one whose id map holds its billing id.
        IAPStoreItemType storeItemType = IAPStoreItemType.Specials;
        foreach (IAPStoreItemType type in new IAPStoreItemType[] { IAPStoreItemType.PremiumCurrency, IAPStoreItemType.StandardCurrency })
        {
            if (iapStore[type].IdToItemNameMap.ContainsKey(bundleId))
            {
                storeItemType = type;
                break;
            }
        }

        TransformApi.PurchaseCurrencyParams purchaseParams = new TransformApi.PurchaseCurrencyParams();
        purchaseParams.BillingPlatform = billingPlatform;
        purchaseParams.BundleID = bundleId;
        purchaseParams.Receipt = purchaseEvent.Receipt;
        purchaseParams.ReceiptID = purchaseEvent.Receipt;
        purchaseParams.StoreItemType = storeItemType;
        purchaseParams.CurrencyType = storeItemType == IAPStoreItemType.StandardCurrency ? CurrencyType.Standard : CurrencyType.Premium;

        TransformApi.PurchaseCurrencyParamsOut result =
            gsm.DoTransformWithResult<TransformApi.PurchaseCurrencyParamsOut, TransformApi.PurchaseCurrencyParams>(TransformApi.PurchaseCurrency, purchaseParams);
        gsm.SendCurrentTransactionToServer("PurchaseCurrency");

        GeneralReward reward = new GeneralReward();
        reward.Currency = new Dictionary<CurrencyType, int>();
        reward.Currency.Add(purchaseParams.CurrencyType, result.AmountPurchased);
        if (result.PurchaseBonusReward != null)
        {
            reward.IsBonusIncluded = true;
            if (result.PurchaseBonusReward.BonusRewardType == BonusRewardType.Energy)
            {
                reward.EnergyExtension = new Dictionary<EnergyType, int>();
                reward.EnergyExtension.Add(EnergyType.GameEnergy, result.PurchaseBonusReward.Amount);
            }
            else
            {
                reward.BonusCurrency = new Dictionary<CurrencyType, int>();
                reward.BonusCurrency.Add(purchaseParams.CurrencyType, result.PurchaseBonusReward.Amount);
            }
        }

        CompleteTransaction(reward);
    }

    private void OnPurchaseFailed(PurchasableItem item)
    {
        TranscationPending = false;
        if (onFailed != null)
        {
            onFailed();
        }
    }
}
