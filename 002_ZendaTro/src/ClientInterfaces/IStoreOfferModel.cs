/*
 * Declares access to the active store offers and the top-priority one.
 */
using System.Collections.Generic;

namespace ClientInterfaces
{
    public interface IStoreOfferModel
    {
        List<IStoreOffer> GetActiveOffers();

        IStoreOffer GetHighestPriorityOffer();
    }
}
