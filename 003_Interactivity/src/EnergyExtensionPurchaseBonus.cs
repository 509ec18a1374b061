/*
 * Collects the distinct Currency reward amounts of a purchase bonus into an ascending list and
 * keeps the bonus type. Non-currency rewards are skipped, and a null bonus leaves the previous
 * values untouched.
 */
using ZendaTro;
using System.Collections.Generic;

public class EnergyExtensionPurchaseBonus
{
    public string _bonusType;
    public List<int> sortedAmounts = new List<int>();

    public void Configure(PurchaseBonus bonus)
    {
        if (bonus == null)
        {
            return;
        }

        this.sortedAmounts.Clear();
        this._bonusType = bonus.Type;

        // The set drops repeats before sorting: amounts 50, 10 and 50 give a list of 10, 50.
        HashSet<int> uniqueAmounts = new HashSet<int>();
        foreach (KeyValuePair<string,BonusReward> keyAndBonusReward in bonus.BonusRewards)
        {
            BonusReward br = keyAndBonusReward.Value;
            if (br.BonusRewardType == BonusRewardType.Currency)
            {
                uniqueAmounts.Add(br.Amount);
            }
        }

        foreach (int amount in uniqueAmounts)
        {
            this.sortedAmounts.Add(amount);
        }

        this.sortedAmounts.Sort();
    }
}
