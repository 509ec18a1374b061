using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;

/// <summary>
/// Plays a rewarded video through the video provider (Tapjoy) and grants its reward. While the
/// team is under the optimistic video limit the reward is given at once through the optimistic
/// transforms and shown; past it, the server grants the reward once it has validated the view.
/// </summary>
public class RewardedVideoManager : Manager<RewardedVideoManager>
{
    private static bool _tapjoyRegistered = false;

    private RewardedVideoProvider _provider;
    private bool _showRequested;

    public override void Init()
    {
        RegisterTapjoy();
        _provider = BBTapjoy.Instance;
        _provider.VideoStatusChanged += OnVideoStatusChanged;
    }

    public override void OnDestroy()
    {
        _provider.VideoStatusChanged -= OnVideoStatusChanged;
    }

    /// <summary>
    /// The Tapjoy handlers are added once, for the videos here and for the interstitials.
    /// </summary>
    public static void RegisterTapjoy()
    {
        if (!_tapjoyRegistered)
        {
            BBTapjoy.Instance.Register();
            _tapjoyRegistered = true;
        }
    }

    /// <summary>
    /// rewardType names the reward: "Premium", "Standard", "Energy" or "EventEnergy".
    /// </summary>
    public void ShowVideo(string rewardType)
    {
        _showRequested = true;

        // The check also records the reward type; a video already found plays at once.
        _provider.CheckVideoStatus(rewardType);
        if (_showRequested && _provider.VideoStatus == RewardedVideoProvider.VideoStates.Ready)
        {
            _showRequested = false;
            _provider.StartVideo();
        }
    }

    private void OnVideoStatusChanged(string providerName, RewardedVideoProvider.VideoStates state, string rewardType)
    {
        switch (state)
        {
            case RewardedVideoProvider.VideoStates.Ready:
                if (_showRequested)
                {
                    _showRequested = false;
                    _provider.StartVideo();
                }
                break;

            case RewardedVideoProvider.VideoStates.NotAvailable:
                _showRequested = false;
                Debug.Log("No rewarded video available from " + providerName, "RewardedVideo");
                break;

            case RewardedVideoProvider.VideoStates.Finished:
                GiveReward(providerName, rewardType);
                break;
        }
    }

    private void GiveReward(string providerName, string rewardType)
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        if (!gsm.isVideoRewardsOptimistic())
        {
            return;
        }

        TransformApi.PendingVideoRequestParams pendingParams = new TransformApi.PendingVideoRequestParams();
        pendingParams.request = new VideoRequest(gsm.GetLocalTeamId(), providerName, rewardType, 0);
        gsm.DoTransform<TransformApi.PendingVideoRequestParams>(TransformApi.AddPendingVideoRequest, pendingParams);

        TransformApi.VideoRequestOutParams result =
            gsm.DoTransformWithResult<TransformApi.VideoRequestOutParams>(TransformApi.GiveThirdPartyRewardOptimistic);

        if (result.rewards != null)
        {
            GeneralRewardManager.Instance.Add(CreateGeneralRewardForVideo(result.rewards));
            GeneralRewardManager.Instance.GoToGeneralRewardScreen();
        }
    }

    /// <summary>
    /// The reward screen's form of a video or offer reward: currency or energy.
    /// </summary>
    public static GeneralReward CreateGeneralRewardForVideo(RewardData reward)
    {
        GeneralReward generalReward = new GeneralReward();

        switch (reward.RewardType)
        {
            case RewardType.Currency:
                generalReward.Currency = new Dictionary<CurrencyType, int>();
                foreach (KeyValuePair<CurrencyType, int> currency in ((CurrencyRewardData)reward).Reward)
                {
                    generalReward.Currency.Add(currency.Key, currency.Value);
                }
                break;

            case RewardType.Energy:
                EnergyRewardData energyReward = (EnergyRewardData)reward;
                generalReward.Energy = new Dictionary<EnergyType, int>();
                generalReward.Energy.Add(energyReward.Reward.EnergyType, energyReward.Reward.EnergyIncrement);
                break;
        }

        return generalReward;
    }
}
