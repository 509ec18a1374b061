using System.Collections.Generic;
using ClientInterfaces;

/// <summary>
/// Sample offer list for screens without game state: one non-repeating offer of three rewards.
/// </summary>
public class TestStoreOfferModel : IStoreOfferModel
{
    private readonly IStoreOffer _offer = new TestStoreOffer(3);

    public List<IStoreOffer> GetActiveOffers()
    {
        return new List<IStoreOffer>() { _offer };
    }

    public IStoreOffer GetHighestPriorityOffer()
    {
        return _offer;
    }
}
