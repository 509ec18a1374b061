// Stand-in for the SponsorPay plugin's SponsorPayPlugin (namespace SponsorPay): starting the SDK, its
// logging switch and the offer wall, no network: the wall has no offers, so nothing is earned there.
namespace SponsorPay
{
    public class SponsorPayPlugin
    {
        bool loggingEnabled;

        public void EnableLogging(bool shouldEnableLogging)
        {
            loggingEnabled = shouldEnableLogging;
        }

        /// <summary>Starts the SDK for the app and user; returns the credentials token naming the pair.</summary>
        public string Start(string appId, string userId, string securityToken)
        {
            string credentialsToken = appId + "-" + userId;
            if (loggingEnabled)
            {
                UnityEngine.Debug.Log("SponsorPay: started " + credentialsToken);
            }
            return credentialsToken;
        }

        public void LaunchOfferWall(string currencyName)
        {
            if (loggingEnabled)
            {
                UnityEngine.Debug.Log("SponsorPay: offer wall for " + currencyName + " has no offers");
            }
        }
    }
}
