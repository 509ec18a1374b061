/*
 * Bonus reward kinds: Currency (0) and Energy (1).
 */
namespace ZendaTro
{
    public enum BonusRewardType
    {
        Currency = 0,
        Energy,
    }
}
