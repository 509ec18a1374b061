/*
 * Results of claiming a store offer, numbered from 0 with OK first.
 */
namespace ZendaTro
{
    public enum StoreOfferClaimResult
    {
        OK = 0,
        OK_Unstarted,
        InvalidTime,
        OfferOnCoolDown,
        OfferExpired,
        OfferClaimed,
        AllOffersClaimed,
        UnknownError,
    }
}
