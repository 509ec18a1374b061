using System;
using System.Collections.Generic;
using ClientInterfaces;
using ZendaTro;

/// <summary>
/// Sample offer for the sandbox and for screens without game state: the first rewardCount of 10
/// premium currency, 100 standard currency, 5 game energy and 5 event energy, a price of "$0.99",
/// and a day left. Claiming reports the fixed claim
/// result: success gives the rewards, any other result gives an empty reward.
/// </summary>
public class TestStoreOffer : IStoreOffer
{
    private readonly int _rewardCount;
    private readonly bool _repeating;
    private readonly StoreOfferClaimResult _claimResult;
    private readonly DateTime _expireTime;

    public TestStoreOffer(int rewardCount, bool repeating = false, StoreOfferClaimResult claimResult = StoreOfferClaimResult.OK)
    {
        _rewardCount = rewardCount;
        _repeating = repeating;
        _claimResult = claimResult;
        _expireTime = ServerTime.UtcNow.AddDays(1);
    }

    public bool IsOfferRepeating()
    {
        return _repeating;
    }

    public StoreOfferClaimResult CanClaimOffer()
    {
        return _claimResult;
    }

    public DateTime GetOfferCoolDown()
    {
        return _expireTime;
    }

    public DateTime GetOfferExpireTime()
    {
        return _expireTime;
    }

    public string GetOfferCardPack()
    {
        return string.Empty;
    }

    public string GetIAPStoreItem()
    {
        return string.Empty;
    }

    public OfferViewInstance GetViewData()
    {
        return new OfferViewInstance("Test Offer", "Test Offer Description", 1, new StoreOfferTuningData.OfferView());
    }

    public Dictionary<CurrencyType, string> GetItemCost()
    {
        return new Dictionary<CurrencyType, string>() { { CurrencyType.Real, "$0.99" } };
    }

    public void ClaimOffer(bool fromStore, Action<bool, GeneralReward> OnComplete)
    {
        bool success = _claimResult == StoreOfferClaimResult.OK;
        OnComplete(success, success ? GetRewardItems() : new GeneralReward());
    }

    public GeneralReward GetRewardItems()
    {
        GeneralReward reward = new GeneralReward();
        reward.Currency = new Dictionary<CurrencyType, int>();
        reward.Energy = new Dictionary<EnergyType, int>();
        if (_rewardCount > 0) reward.Currency.Add(CurrencyType.Premium, 10);
        if (_rewardCount > 1) reward.Currency.Add(CurrencyType.Standard, 100);
        if (_rewardCount > 2) reward.Energy.Add(EnergyType.GameEnergy, 5);
        if (_rewardCount > 3) reward.Energy.Add(EnergyType.EventEnergy, 5);
        return reward;
    }

    public SportsTimeTicks GetFrequency()
    {
        return new SportsTimeTicks(TimeSpan.FromDays(1).Ticks);
    }
}
