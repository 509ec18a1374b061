using dalnevex.soccer;
using dortelor.tech;

/// <summary>
/// Opens the SponsorPay offer wall. What the player earns there is granted by the server, which
/// reports it as a third party reward.
/// </summary>
public class OfferWallManager : Manager<OfferWallManager>
{
    /// <summary>
    /// currencyName is the reward type of the store tile: "Premium" or "Standard".
    /// </summary>
    public void ShowOfferWall(string currencyName = "Premium")
    {
        if (ThirdPartySponsorPay.sponsorPayPlugin == null)
        {
            Debug.LogWarning("Offer wall requested before SponsorPay was started");
            return;
        }

        ThirdPartySponsorPay.sponsorPayPlugin.LaunchOfferWall(currencyName);
    }
}
