/*
 * Serves rewarded videos through the Tapjoy plugin. A status check builds a direct-play event
 * named after the reward type, turns on preloading and sends it. StartVideo later shows that same
 * event. Every status change goes through the inherited VideoStatus property, so subscribers of
 * VideoStatusChanged hear about it. Register and Unregister attach and detach one fixed set of
 * handlers on the plugin's static events. Most handlers only log; the earned-points handler shows
 * the plugin's default alert, and the full-screen ad handler shows the ad at once.
 */
using UnityEngine;

namespace dalnevex.soccer
{
    public class BBTapjoy : RewardedVideoProvider
    {
        /// <summary>
        /// The reward type is appended to this prefix, so "Coins" gives "DirectPlayCoins". A null
        /// reward type concatenates as empty and leaves just "DirectPlay".
        /// </summary>
        public const string directPlayEventBaseName = "DirectPlay";

        /// <summary>
        /// Replaced by every check that passes the status gate, and stays null until the first such
        /// check on a device build. StartVideo shows whichever event was created last, so a check
        /// must run first.
        /// </summary>
        public TapjoyEvent directPlayEvent;
        /// <summary>
        /// One handler object is shared by every direct-play event this provider creates.
        /// </summary>
        public TapjoyDirectPlayEventHandler directPlayEventHandler = new TapjoyDirectPlayEventHandler();


        //For use as Singelton
        private static BBTapjoy _instance = null;
        /// <summary>
        /// Creates the instance lazily on the first read and returns that same object on every
        /// later read.
        /// </summary>
        public static BBTapjoy Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BBTapjoy();
                }

                return _instance;
            }
        }

        

        protected override string GetRewardedVideoProviderName()
        {
            return "Tapjoy";
        }

        protected override void CheckVideoStatusImpl(string rewardType = null, string videoHash = "", string currencyAmount = "")
        {
            // A new check starts only from Unknown, NotAvailable or Finished. While the status is
            // Checking, Ready, Playing or Finished_Aborted the call does nothing, so no second
            // event is sent.
            if (VideoStatus == VideoStates.Unknown || VideoStatus == VideoStates.NotAvailable || VideoStatus == VideoStates.Finished)
            {
                // Inside the Unity editor on Windows or macOS no event is sent, and the status
                // goes straight to NotAvailable.
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    VideoStatus = VideoStates.NotAvailable;
                }
                else
                {
                    // Checking is set before the event is built, so listeners are told before the
                    // request goes out.
                    VideoStatus = VideoStates.Checking;

                    directPlayEvent = new TapjoyEvent(directPlayEventBaseName + rewardType, directPlayEventHandler);
                    // Preloading is switched on before Send so that it applies to this request.
                    directPlayEvent.EnablePreload(true);
                    directPlayEvent.Send();
                }
            }
        }

        /// <summary>
        /// Needs directPlayEvent, which only a device-build status check creates.
        /// </summary>
        public override void StartVideo()
        {    
            // The status is set on the shared Instance, not on this object, so listeners of the
            // singleton hear Playing before Show is called.
            Instance.VideoStatus = VideoStates.Playing;
            directPlayEvent.Show();
        }



        //Methods for Adding and Removing Tapjoy Events
        public void Register()
        {
            // Adds every handler below to the plugin's static events. Calling this twice without
            // Unregister in between attaches each handler twice, and each message is then logged
            // twice.
            Debug.Log("C#: Awaking and adding Tapjoy Events");

            //Events
            TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
            TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;

            TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
            TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;

            TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
            TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;

            TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
            TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;

            TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;

            TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
            TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;

            TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
            TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;

            TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
            TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
            TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;

            TapjoyPlugin.viewOpened += HandleViewOpened;
            TapjoyPlugin.viewClosed += HandleViewClosed;

            TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
        }

        /// <summary>
        /// Must remove exactly the handlers that Register adds, so any change to one list needs the
        /// same change in the other.
        /// </summary>
        public void Unregister()
        {
            Debug.Log("C#: Disabling and removing Tapjoy Events");

            //Events
            TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
            TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;

            TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
            TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;

            TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded;
            TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;

            TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
            TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;

            TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;

            TapjoyPlugin.getFullScreenAdSucceeded -= HandleGetFullScreenAdSucceeded;
            TapjoyPlugin.getFullScreenAdFailed -= HandleGetFullScreenAdFailed;

            TapjoyPlugin.getDisplayAdSucceeded -= HandleGetDisplayAdSucceeded;
            TapjoyPlugin.getDisplayAdFailed -= HandleGetDisplayAdFailed;

            TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
            TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
            TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;

            TapjoyPlugin.viewOpened -= HandleViewOpened;
            TapjoyPlugin.viewClosed -= HandleViewClosed;

            TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
        }


        //Simple handlers to react to Tapjoy events
        private void HandleTapjoyConnectSuccess()
        {
            // The connect, tap-point and display-ad handlers only log, and none of them change
            // VideoStatus.
            Debug.Log("C#: HandleTapjoyConnectSuccess");
        }

        private void HandleTapjoyConnectFailed()
        {
            Debug.Log("C#: HandleTapjoyConnectFailed");
        }

        /// <summary>
        /// The reported point total is only written to the log here, not stored anywhere.
        /// </summary>
        private void HandleGetTapPointsSucceeded(int points)
        {
            Debug.Log("C#: HandleGetTapPointsSucceeded: " + points);
        }

        private void HandleGetTapPointsFailed()
        {
            Debug.Log("C#: HandleGetTapPointsFailed");
        }

        private void HandleSpendTapPointsSucceeded(int points)
        {
            Debug.Log("C#: HandleSpendTapPointsSucceeded: " + points);
        }

        private void HandleSpendTapPointsFailed()
        {
            Debug.Log("C#: HandleSpendTapPointsFailed");
        }

        private void HandleAwardTapPointsSucceeded()
        {
            Debug.Log("C#: HandleAwardTapPointsSucceeded");
        }

        private void HandleAwardTapPointsFailed()
        {
            Debug.Log("C#: HandleAwardTapPointsFailed");
        }

        /// <summary>
        /// Logs the points earned, then asks the plugin to show its default earned-currency alert.
        /// </summary>
        private void HandleTapPointsEarned(int points)
        {
            Debug.Log("C#: CurrencyEarned: " + points);

            TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
        }

        /// <summary>
        /// Shows the full-screen ad as soon as it has loaded, without looking at the rewarded-video
        /// status.
        /// </summary>
        private void HandleGetFullScreenAdSucceeded()
        {
            Debug.Log("C#: HandleGetFullScreenAdSucceeded");

            TapjoyPlugin.ShowFullScreenAd();
        }

        private void HandleGetFullScreenAdFailed()
        {
            Debug.Log("C#: HandleGetFullScreenAdFailed");
        }

        private void HandleGetDisplayAdSucceeded()
        {
            Debug.Log("C#: HandleGetDisplayAdSucceeded");
        }

        private void HandleGetDisplayAdFailed()
        {
            Debug.Log("C#: HandleGetDisplayAdFailed");
        }

        /// <summary>
        /// The plugin's own video-ad callbacks only log and do not change VideoStatus. That status
        /// changes only through the check, StartVideo and code outside this class.
        /// </summary>
        private void HandleVideoAdStarted()
        {
            Debug.Log("C#: HandleVideoAdStarted");
        }

        private void HandleVideoAdFailed()
        {
            Debug.Log("C#: HandleVideoAdFailed");
        }

        private void HandleVideoAdCompleted()
        {
            Debug.Log("C#: HandleVideoAdCompleted");
        }

        /// <summary>
        /// The view type passed in is not included in the log message.
        /// </summary>
        private void HandleViewOpened(TapjoyViewType viewType)
        {
            Debug.Log("C#: HandleViewOpened");
        }

        private void HandleViewClosed(TapjoyViewType viewType)
        {
            Debug.Log("C#: HandleViewClosed");
        }



        private void HandleShowOffersFailed()
        {
        }
        
    }
}
