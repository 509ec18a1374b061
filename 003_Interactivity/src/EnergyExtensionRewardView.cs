/*
 * Shows an energy extension reward as its amount with a plus prefix, so 5 reads "+ 5" when a text
 * field is assigned.
 */
using TMPro;
using UnityEngine.UI;

public class EnergyExtensionRewardView : GeneralRewardView
{
    public TextMeshProUGUI TextMeshAmount;
    public int Amount;

    public EnergyExtensionRewardView(int amount)
    {
        SetAmount(amount);
    }

    public void SetAmount(int amount)
    {
        Amount = amount;
        if (TextMeshAmount != null)
        {
            TextMeshAmount.text = "+ " + amount;
        }
    }
}
