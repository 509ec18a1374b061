// Stand-in for the SponsorPay plugin's RequestError (namespace SponsorPay), the argument of the project's
// SponsorPay.ErrorHandler delegate (SponsorPay/Plugin.cs).
namespace SponsorPay
{
    public class RequestError
    {
    }
}
