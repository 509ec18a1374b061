/*
 * Configures the Swrve SDK singleton for one user ID, with push notifications tied to
 * "custom_event". The app ID and key passed to Init are chosen by SkyConfig.isDevServer. A button
 * listener forwards custom actions as SwrveDeeplinkEvents through EventManager. A message listener
 * turns global screen input off while an in-app message is shown and back on when it is dismissed.
 */
using System.Collections.Generic;

using Swrve;
using Swrve.Messaging;

using dalnevex.soccer;

namespace dortelor.tech
{
    public static class ThirdPartySwrve
    {
        public static void Initialize(string swrveId)
        {
            SwrveConfig swrveConfig = new SwrveConfig();
            swrveConfig.UserId = swrveId;
            // The new config object is assigned first, so the push settings below are written onto
            // the object that Init is later given.
            SwrveComponent.Instance.Config = swrveConfig;
            SwrveComponent.Instance.Config.PushNotificationEnabled = true;

            HashSet<string> events = new HashSet<string>();
            events.Add("custom_event");
            SwrveComponent.Instance.Config.PushNotificationEvents = events;

            SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new CustomButtonListener();

            SwrveComponent.Instance.Init(
                SkyConfig.isDevServer ? 2141:2168,
                SkyConfig.isDevServer ? "SWRVE_DEV_API_KEY" : "SWRVE_LIVE_API_KEY"
            );

            SwrveComponent.Instance.SDK.GlobalMessageListener = new CustomMessageListener ();
        }

		public static void Terminate()
		{
		}

        public static void OnApplicationPause()
        {
        }

        public static void OnApplicationResume()
        {
        }

        //Custom Listeners Below!
        private class CustomButtonListener : ISwrveCustomButtonListener
        {
            public CustomButtonListener():base(){}
            
            /// <summary>
            /// The action string is forwarded unchanged in the event's EventString.
            /// </summary>
            public void OnAction(string customAction) 
            {
                EventManager.Raise(new SwrveDeeplinkEvent() {EventString = customAction});
            }
        }

        private class CustomMessageListener : ISwrveMessageListener
		{
            public CustomMessageListener():base(){}
		
			/// <summary>
			/// Both show callbacks block input, so touches do not reach the screens under the
			/// message.
			/// </summary>
			public void OnShow(SwrveMessageFormat format)
			{
				ScreenManager.Instance.ToggleGlobalInput(false);
			}
			public void OnShowing(SwrveMessageFormat format)
			{
				ScreenManager.Instance.ToggleGlobalInput(false);
			}
			/// <summary>
			/// Dismissal is the only place where input is turned back on.
			/// </summary>
			public void OnDismiss(SwrveMessageFormat format)
			{
				ScreenManager.Instance.ToggleGlobalInput(true);
			}
		}
    }
}
