/*
 * Shows a currency reward as its amount in text and a sprite picked by size band, both set through
 * SetAmount.
 */
using System;
using ZendaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CurrencyRewardView : GeneralRewardView
{
    public TextMeshProUGUI TextMeshAmount;
	public CurrencyType CurrencyType;
	public Image ViewImage;
	public int Amount;

    public Sprite VerySmallAmountSprite;
    public int VerySmallAmountThreshold;
    public Sprite SmallAmountSprite;
    public int SmallAmountThreshold;
    public Sprite MediumAmountSprite;
    public int MediumAmountThreshold;
    public Sprite LargeAmountSprite;
    public int LargeAmountThreshold;
    public Sprite VeryLargeAmountSprite;
    public int VeryLargeAmountThreshold;
    public Sprite UltimateAmountSprite;
    public int UltimateAmountThreshold;
    
	public CurrencyRewardView(int amount)
    {
        SetAmount(amount);
    }

    /// <summary>
    /// Amount is stored before the sprite is chosen because the band check reads it. The text still
    /// updates when no image is assigned.
    /// </summary>
    public void SetAmount(int amount)
    {
        Amount = amount;
        SetImageBaseOnAmount();

        if(TextMeshAmount != null)
        {
            TextMeshAmount.text = amount.ToString();
        }
    }

    private void SetImageBaseOnAmount()
    {
        if (ViewImage == null)
        {
            return;
        }

        // Bands are tested upward and the first threshold the amount doesn't exceed wins, so the
        // thresholds need to be ascending. With thresholds of 10, 50, 100, 500 and 1000, an amount
        // of 75 gets MediumAmountSprite. Anything above VeryLargeAmountThreshold gets the ultimate
        // sprite.
        if (Amount <= VerySmallAmountThreshold)
        {
            ViewImage.sprite = VerySmallAmountSprite;
        }
        else if (Amount <= SmallAmountThreshold)
        {
            ViewImage.sprite = SmallAmountSprite;
        }
        else if (Amount <= MediumAmountThreshold)
        {
            ViewImage.sprite = MediumAmountSprite;
        }
        else if (Amount <= LargeAmountThreshold)
        {
            ViewImage.sprite = LargeAmountSprite;
        }
        else if (Amount <= VeryLargeAmountThreshold)
        {
            ViewImage.sprite = VeryLargeAmountSprite;
        }
        else
        {
            ViewImage.sprite = UltimateAmountSprite;
        }
    }
}
