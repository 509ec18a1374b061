/*
 * Names the reward kinds, one per RewardData subclass, numbered from zero.
 */
namespace ZendaTro
{
    public enum RewardType
    {
        Currency = 0,
        Energy,
        Cards,
        CardPack,
        Player,
    }
}
