/*
 * Cycles a TextMeshPro label through a list of bonus amounts, showing "+N" and moving one entry
 * forward on each OnAnimationCycled call. Setup must run first, because it fetches the text
 * component and shows the first value.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class EnergyPurchaseBonusText : MonoBehaviour
{
    private TextMeshProUGUI bonusAmountText;

    private int bonusAmountsIndex;
    private int[] bonusAmounts;

    public void Setup(int[] bonusAmounts)
    {
        bonusAmountText = GetComponent<TextMeshProUGUI>();
        
        this.bonusAmounts = bonusAmounts;
        // With three amounts the index starts at 3, so the first call shows entry (3+1)%3 = 1,
        // then 2, then 0.
        bonusAmountsIndex = bonusAmounts.Length;
        OnAnimationCycled();
    }
    
    public void OnAnimationCycled()
    {
        if (bonusAmountText != null && bonusAmounts != null && bonusAmounts.Length > 0)
        {
            bonusAmountsIndex = (bonusAmountsIndex + 1) % bonusAmounts.Length;
            bonusAmountText.text = "+" + bonusAmounts[bonusAmountsIndex];
        }   
    }
}
