/*
 * Hosts the SponsorPay plugin on its own GameObject and fetches the plugin instance from that
 * component type. The caller registers its callbacks through a delegate before the SDK is started.
 * Start then uses dev or live credentials chosen by SkyConfig.isDevServer, together with the team
 * ID from ThirdPartyConfig. Terminate runs the optional unregister delegate and then destroys the
 * GameObject.
 */
using UnityEngine;

using SponsorPay;

using dortelor.tech;
using dortelor.game;

namespace dortelor.tech
{
	public static class ThirdPartySponsorPay
	{
		private static GameObject goSponsorPayPlugin;
		public static SponsorPayPlugin sponsorPayPlugin = null;

		public delegate void RegisterEventHandlers();
		public delegate void UnregisterEventHandlers();

		/// <summary>
		/// registerEventHandlers is called without a null check, so it must be non-null. It runs
		/// after the plugin instance is fetched and before Start.
		/// </summary>
		public static void Initialize(RegisterEventHandlers registerEventHandlers)
		{
            goSponsorPayPlugin = new GameObject("SponsorPay");
            goSponsorPayPlugin.AddComponent<SponsorPayPluginMonoBehaviour>();
            sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance as SponsorPayPlugin;

            // Enable logging
            sponsorPayPlugin.EnableLogging(false);

            // Register callbacks
            registerEventHandlers();

            // Start the SDK
            string sponsorPayId = SkyConfig.isDevServer ? "SPONSORPAY_DEV_APP_ID" : "SPONSORPAY_LIVE_APP_ID";
            string apiKey = SkyConfig.isDevServer ? "SPONSORPAY_DEV_API_KEY" : "SPONSORPAY_LIVE_API_KEY";
            string user_id = sponsorPayPlugin.Start(sponsorPayId, ThirdPartyConfig.GetTeamId(), apiKey);
		}

		public static void Terminate(UnregisterEventHandlers unregisterEventHandlers)
		{
			// Unlike Initialize, this delegate may be null.
			if (unregisterEventHandlers != null)
			{
				unregisterEventHandlers();
			}

			UnityEngine.Object.Destroy(goSponsorPayPlugin);
		}


		public static void OnApplicationPause()
		{
		}

		public static void OnApplicationResume()
		{
		}
	}
}
