// Stand-in for the SponsorPay plugin's SponsorPayPlugin (namespace SponsorPay): starting the SDK and its
// logging switch, no network.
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
    }
}
