/*
 * Shows an energy reward either as a full refill or as a pip with a count.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyRewardView : GeneralRewardView
{
	public TextMeshProUGUI TextMeshAmount;
	public int Amount;
    public Image Refill;
    public Image Pip;

	public EnergyRewardView(int amount)
    {
        SetAmount(amount);
    }

    public void SetAmount(int amount)
    {
        Refill.gameObject.SetActive(false);
        Pip.gameObject.SetActive(false);

        // -1 marks a refill, which shows the refill image and the localized title; any other
        // amount shows the pip and the number. Both images are hidden first so exactly one ends up
        // visible.
        if (amount == -1)
        {
            Refill.gameObject.SetActive(true);
            TextMeshAmount.text = LocalizationManager.GetTermTranslation("Rewards/REWARD_ENERGY_REFILL_TITLE");
        }
        else
        {
            Pip.gameObject.SetActive(true);
            TextMeshAmount.text = amount.ToString();
        }        
    }
}
