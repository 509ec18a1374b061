using dalnevex.soccer;

/// <summary>
/// Requests a full screen ad from Tapjoy between screens. The fetched ad is shown by the Tapjoy
/// handlers (BBTapjoy) as soon as it arrives.
/// </summary>
public class InterstitialManager : Manager<InterstitialManager>
{
    public override void Init()
    {
        RewardedVideoManager.RegisterTapjoy();
    }

    public void RequestInterstitial()
    {
        TapjoyPlugin.GetFullScreenAd();
    }
}
