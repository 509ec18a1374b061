namespace ZendaTro
{
    /// <summary>
    /// Reward bundle of a client-built reward; the value's name is the key into the price
    /// tuning's RewardBundleTypes.
    /// </summary>
    public enum GeneralRewardBundleType
    {
        StarterPack,
        CardPackTypes,
        eMatchPackReward,
        BonusAchievementReward,
    }
}
