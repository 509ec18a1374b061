// Stand-in for the Tapjoy plugin's TapjoyPlugin: its static events and the full screen ad calls, no
// network. A full screen ad is always found; an ad that is shown plays at once: its view opens, a video
// starts and completes, and the view closes, each through the events the game registers, one a frame.
using System;

public class TapjoyPlugin
{
    public static event Action connectCallSucceeded;
    public static event Action connectCallFailed;
    public static event Action<int> getTapPointsSucceeded;
    public static event Action getTapPointsFailed;
    public static event Action<int> spendTapPointsSucceeded;
    public static event Action spendTapPointsFailed;
    public static event Action awardTapPointsSucceeded;
    public static event Action awardTapPointsFailed;
    public static event Action<int> tapPointsEarned;
    public static event Action getFullScreenAdSucceeded;
    public static event Action getFullScreenAdFailed;
    public static event Action getDisplayAdSucceeded;
    public static event Action getDisplayAdFailed;
    public static event Action videoAdStarted;
    public static event Action videoAdFailed;
    public static event Action videoAdCompleted;
    public static event Action<TapjoyViewType> viewOpened;
    public static event Action<TapjoyViewType> viewClosed;
    public static event Action showOffersFailed;

    /// <summary>No currency is earned without the network, so there is nothing to show.</summary>
    public static void ShowDefaultEarnedCurrencyAlert()
    {
    }

    public static void GetFullScreenAd()
    {
        TapjoyFrameQueue.Enqueue(() => getFullScreenAdSucceeded?.Invoke());
    }

    public static void ShowFullScreenAd()
    {
        PlayAd(TapjoyViewType.FULL_SCREEN_AD, null);
    }

    /// <summary>
    /// Opens the view, plays the ad to its end and closes the view, one step a frame; afterDisappear runs
    /// once the view has closed.
    /// </summary>
    internal static void PlayAd(TapjoyViewType viewType, Action afterDisappear)
    {
        TapjoyFrameQueue.Enqueue(() => viewOpened?.Invoke(viewType));
        if (viewType == TapjoyViewType.VIDEO_AD)
        {
            TapjoyFrameQueue.Enqueue(() => videoAdStarted?.Invoke());
            TapjoyFrameQueue.Enqueue(() => videoAdCompleted?.Invoke());
        }
        TapjoyFrameQueue.Enqueue(() =>
        {
            viewClosed?.Invoke(viewType);
            afterDisappear?.Invoke();
        });
    }
}
