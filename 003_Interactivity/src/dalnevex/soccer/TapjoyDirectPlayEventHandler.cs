namespace dalnevex.soccer
{
    /// <summary>
    /// Receives the answers to the Tapjoy DirectPlay video event and passes them on as the video
    /// status of the Tapjoy provider: content found is Ready, none is NotAvailable, and the video
    /// closing is Finished.
    /// </summary>
    public class TapjoyDirectPlayEventHandler : ITapjoyEvent
    {
        public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
        {
            BBTapjoy.Instance.VideoStatus = contentIsAvailable ? RewardedVideoProvider.VideoStates.Ready : RewardedVideoProvider.VideoStates.NotAvailable;
        }

        public void ContentDidAppear(TapjoyEvent tapjoyEvent)
        {
        }

        public void ContentDidDisappear(TapjoyEvent tapjoyEvent)
        {
            BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.Finished;
        }
    }
}
