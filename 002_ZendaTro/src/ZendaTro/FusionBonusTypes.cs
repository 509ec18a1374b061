/*
 * Fusion bonus kinds; EvoMultiplier (0) is the only one declared.
 */
namespace ZendaTro
{
    public enum FusionBonusTypes
    {
        EvoMultiplier = 0,
    }
}
