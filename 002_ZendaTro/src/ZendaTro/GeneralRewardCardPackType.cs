namespace ZendaTro
{
    /// <summary>
    /// Card pack of a reward; read by name from the tuning pack type. Invalid (-1) is no pack.
    /// </summary>
    public enum GeneralRewardCardPackType
    {
        Invalid = -1,
        None = 0,
        BonusCardPack,
        eMatchPackReward,
    }
}
