/*
 * Pairs a bonus reward kind with its amount.
 */
namespace ZendaTro
{
    public class BonusReward
    {
        public BonusRewardType BonusRewardType;
        public int Amount;
    }
}
