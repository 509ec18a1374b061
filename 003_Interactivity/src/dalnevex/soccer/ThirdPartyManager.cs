using dortelor.tech;

namespace dalnevex.soccer
{
    /// <summary>
    /// Starts the outside services in the order their data becomes known: install attribution
    /// (Kochava) at once, analytics (Swrve) when the install id is known, the offer wall
    /// (SponsorPay) once the team exists. Pause and resume are passed on to each.
    /// </summary>
    public class ThirdPartyManager : Manager<ThirdPartyManager>
    {
        private static bool _kochavaStarted = false;
        private static bool _swrveStarted = false;
        private static bool _sponsorPayStarted = false;

        public static void InitializeEarly()
        {
            ThirdPartyKochava.Initialize();
            _kochavaStarted = true;
        }

        public static void Initialize_OnInstallId(string installId)
        {
            ThirdPartySwrve.Initialize(installId);
            _swrveStarted = true;
        }

        public static void InitializeLate()
        {
            // The offer wall's own handlers are added by whoever shows it; nothing more to register
            // at start.
            ThirdPartySponsorPay.Initialize(() => { });
            _sponsorPayStarted = true;
        }

        public override void OnApplicationPause(bool enteringPause)
        {
            if (enteringPause)
            {
                if (_kochavaStarted) ThirdPartyKochava.OnApplicationPause();
                if (_swrveStarted) ThirdPartySwrve.OnApplicationPause();
                if (_sponsorPayStarted) ThirdPartySponsorPay.OnApplicationPause();
            }
            else
            {
                if (_kochavaStarted) ThirdPartyKochava.OnApplicationResume();
                if (_swrveStarted) ThirdPartySwrve.OnApplicationResume();
                if (_sponsorPayStarted) ThirdPartySponsorPay.OnApplicationResume();
            }
        }

        public override void OnApplicationQuit()
        {
            if (_sponsorPayStarted) ThirdPartySponsorPay.Terminate(null);
            if (_swrveStarted) ThirdPartySwrve.Terminate();
            if (_kochavaStarted) ThirdPartyKochava.Terminate();
            _kochavaStarted = _swrveStarted = _sponsorPayStarted = false;
        }
    }
}
