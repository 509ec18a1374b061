// Stand-in for the SponsorPay plugin's SuccessfulCurrencyResponse (namespace SponsorPay), the argument of
// the project's SponsorPay.SuccessfulCurrencyResponseReceivedHandler delegate (SponsorPay/Plugin.cs).
namespace SponsorPay
{
    public class SuccessfulCurrencyResponse
    {
    }
}
