/*
 * Store item for an energy purchase bonus. Configure turns the bonus into dialog settings and
 * passes its sorted currency amounts to the animated text child; PerformTransaction shows that
 * dialog and then finishes the purchase. On the Specials tab the dialog asks for confirmation, and
 * its proceed action switches the store to the PremiumCurrency tab. On other tabs it shows a
 * single Ok button.
 */
using UnityEngine;

public class IAPUIEnergyPurchaseBonusInfoItem : IAPUIItem
{
    private ModalDialog_EnergyExtensionPurchaseBonus.Config _config = new ModalDialog_EnergyExtensionPurchaseBonus.Config();
    private EnergyExtensionPurchaseBonus bonusInfo = new EnergyExtensionPurchaseBonus();
    public void Configure(ZendaTro.PurchaseBonus bonus)
    {
        _config.purchaseBonus = bonus;

        bonusInfo.Configure(bonus);
        _config.bonusInfo = bonusInfo;
        //update bonus info textMeshPro.
        var TMProText = base.gameObject.transform.FindChildByName("TMPro_PipBonusAnimated").GetComponent<EnergyPurchaseBonusText>();
        TMProText.Setup(bonusInfo.sortedAmounts.ToArray());

        if (TabType == StoreIAPTabType.Specials)
        {
            _config.buttonLayout = ModalDialog_EnergyExtensionPurchaseBonus.Config.ButtonLayout.Confirmation;
            _config.OnButtonProceed = () =>
            {
                _store.SetActiveTab(StoreIAPTabType.PremiumCurrency, true);
            };
        }
        else
        {
            _config.buttonLayout = ModalDialog_EnergyExtensionPurchaseBonus.Config.ButtonLayout.Ok;
        }
    }

    public override void PerformTransaction()
    {
        ModalDialogManager.Instance.ShowEnergyBonusPurchasedDialog(_config);
        // The transaction is finished right after the dialog is requested, without waiting for it
        // to close.
        PurchaseManager.Instance.FinishTransaction();
    }
}
