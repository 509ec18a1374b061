/*
 * Builds the list of store offers a player can see and wraps each one for the UI. GetActiveOffers
 * walks every offer in the tuning data and asks the StoreOfferState document whether it can be
 * claimed now. It activates unstarted offers through the ActivateStoreOffer transform and returns
 * StoreOffer wrappers for started and cooling-down ones. Each wrapper reads its offer's data from
 * the state document and tuning, works out times and costs, and claims through the ClaimStoreOffer
 * transform. Clock readings come from server UTC ticks.
 */
using ZendaTro;
using System;
using System.Collections.Generic;
using ClientInterfaces;

public class StoreOfferModel : IStoreOfferModel
{
    ZendaTro.TransformManager tm;
    GameStateProxy gs;
    StoreOfferTuningData storeOffers;
    Func<SportsTimeTicks> timeFn;

    public StoreOfferModel(TransformManager tm, GameStateProxy gs, StoreOfferTuningData tuningData)
    {
        this.tm = tm;
        this.gs = gs;
        this.storeOffers = tuningData;
        this.timeFn = () => { return new SportsTimeTicks(ServerTime.UtcNowTicks); };
    }

    public List<IStoreOffer> GetActiveOffers()
    {
        StoreOfferState state = gs.GetDocument<StoreOfferState>();
        List<IStoreOffer> activeOffers = new List<IStoreOffer>();

        foreach (KeyValuePair<string, StoreOfferTuningData.OfferData> offer in storeOffers.OffersList)
        {
            // Each offer is judged separately against the current time; results other than
            // OK_Unstarted, OK and OfferOnCoolDown leave it out of the list.
            StoreOfferClaimResult offerState = state.CanClaimOffer(offer.Key, (long)timeFn(), gs.tuning.storeoffers);

            // Listing offers is not read-only: an unstarted offer is activated for the current
            // billing platform before it is added.
            if (offerState == StoreOfferClaimResult.OK_Unstarted)
            {
                var param = new TransformApi.ActivateStoreOfferParams();
                param.offerKey = offer.Key;
                param.billingPlatform = Unibiller.BillingPlatform.ToString();
                param.UtcNowTicks = timeFn();
                tm.DoTransform(TransformApi.ActivateStoreOffer, param);
                // The wrapper keeps the state document fetched at the top of this method.
                activeOffers.Add(new StoreOffer(offer.Key, tm, state, gs, timeFn));
            }

            if (offerState == StoreOfferClaimResult.OK || offerState == StoreOfferClaimResult.OfferOnCoolDown)
            {
                activeOffers.Add(new StoreOffer(offer.Key, tm, state, gs, timeFn));
            }
        }

        return activeOffers;
    }

    public IStoreOffer GetHighestPriorityOffer()
    {
        List<IStoreOffer> activeOffers = GetActiveOffers();
        // Starting at zero with a strict comparison means offers with priority zero or less are
        // never picked, ties go to the earlier offer, and null is returned when none qualify.
        // Example: priorities 3, 5, 5 pick the second offer.
        int highestPriority = 0;
        IStoreOffer highestOffer = null;
        OfferViewInstance viewData = null;

        for (int i = 0, length = activeOffers.Count; i < length; i++)
        {
            viewData = activeOffers[i].GetViewData();

            if (viewData.Priority > highestPriority)
            {
                highestPriority = viewData.Priority;
                highestOffer = activeOffers[i];
            }
        }

        return highestOffer;
    }

    /// <summary>
    /// Wraps one offer key; each getter looks the key up in the state document again, so values
    /// follow that document's current contents.
    /// </summary>
    public class StoreOffer : IStoreOffer
    {
        ZendaTro.TransformManager tm;
        string offerKey;
        StoreOfferState storeOfferState;
        Func<SportsTimeTicks> timeFn;
        GameStateProxy gs;

        public StoreOffer(string offerKey, ZendaTro.TransformManager tm, StoreOfferState storeOfferState, GameStateProxy gs, Func<SportsTimeTicks> timeFn)
        {
            this.offerKey = offerKey;
            this.storeOfferState = storeOfferState;
            this.timeFn = timeFn;
            this.gs = gs;
            this.tm = tm;
        }

        public StoreOfferClaimResult CanClaimOffer()
        {
            return storeOfferState.CanClaimOffer(offerKey, (long)timeFn(), gs.tuning.storeoffers);
        }

        public DateTime GetOfferCoolDown()
        {
            StoreOfferState.OfferState data = storeOfferState.GetOfferData(offerKey);
            // Cooldown ends one frequency after the last claim: claimed at tick 1,000 with
            // frequency 500 gives tick 1,500.
            return new SportsTimeTicks((long)data.lastTimeClaimed + (long)data.frequency).DateTime;
        }

        public DateTime GetOfferExpireTime()
        {
            StoreOfferState.OfferState data = storeOfferState.GetOfferData(offerKey);
            // Expiry is the start time plus the offer's time limit.
            return new SportsTimeTicks((long)data.timeOfferStarted + (long)data.offerLimit).DateTime;
        }

        public string GetOfferCardPack()
        {
            return storeOfferState.GetOfferData(offerKey).reward;
        }

        public string GetIAPStoreItem()
        {
            return storeOfferState.GetOfferData(offerKey).IAPStoreItem;
        }

        public OfferViewInstance GetViewData()
        {
            StoreOfferState.OfferState data = storeOfferState.GetOfferData(offerKey);
            // packView names the entry in the tuning's offer view list that supplies the visuals.
            StoreOfferTuningData.OfferView viewData = gs.tuning.storeoffers.OfferViewsList[storeOfferState.GetOfferData(offerKey).packView];

            return new OfferViewInstance(data.titleLoc, data.descLoc, data.priority, viewData);
        }

        public bool IsOfferRepeating()
        {
            return storeOfferState.GetOfferData(offerKey).repeat;
        }

        /// <summary>
        /// The billing item that an offer's IAP store item is sold as.
        /// </summary>
        public static PurchasableItem GetIAPPurchasableItem(ITuningData tuning, string storeItem)
        {
            IAPStoreDataDict dict = tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];
            // The item name is looked up in the current billing platform's premium currency table,
            // then standard currency, then specials; the first non-empty id is resolved to a
            // billing item.
            string itemCode = dict[IAPStoreItemType.PremiumCurrency].ItemNameToId(storeItem);

            if (string.IsNullOrEmpty(itemCode))
            {
                itemCode = dict[IAPStoreItemType.StandardCurrency].ItemNameToId(storeItem);
            }

            if (string.IsNullOrEmpty(itemCode))
            {
                itemCode = dict[IAPStoreItemType.Specials].ItemNameToId(storeItem);
            }

            return Unibiller.GetPurchasableItemByLocalId(itemCode);
        }

        public Dictionary<CurrencyType, string> GetItemCost()
        {
            Dictionary<CurrencyType, string> costs = new Dictionary<CurrencyType, string>();

            string cardPack = GetOfferCardPack();
            if (!string.IsNullOrEmpty(cardPack))
            {
            }

            //If we are buying with real currency, do this:
            string storeItem = GetIAPStoreItem();
            // Only offers with an IAP store item get a cost, entered under the Real currency; an
            // empty localized price shows placeholder text instead.
            if (!string.IsNullOrEmpty(storeItem))
            {
                var item = GetIAPPurchasableItem(gs.tuning, storeItem);
                costs.Add(CurrencyType.Real, string.IsNullOrEmpty(item.localizedPriceString) ? "Free?!" : item.localizedPriceString);
            }

            return costs;
        }

        public GeneralReward GetRewardItems()
        {
            return storeOfferState.GetOfferData(offerKey).generalRewards;
        }

        public void ClaimOffer(bool fromStore, Action<bool, GeneralReward> OnComplete)
        {
            StoreOfferState state = gs.GetDocument<StoreOfferState>();

            // The state is fetched again here rather than taken from the document kept at
            // construction, and only OK proceeds, so an offer that is unstarted or on cooldown is
            // refused.
            if (state.CanClaimOffer(offerKey, (long)timeFn(), gs.tuning.storeoffers) == StoreOfferClaimResult.OK)
            {
                var param = new TransformApi.ClaimStoreOfferParams();
                param.offerKey = offerKey;
                param.billingPlatform = Unibiller.BillingPlatform.ToString();
                param.UtcNowTicks = timeFn();
                param.fromStore = fromStore;

                var result = tm.DoTransformWithResult(TransformApi.ClaimStoreOffer, param);
                // OnComplete runs before this method returns in both branches; a refusal reports
                // false with an empty reward.
                OnComplete(result.sucess, result.reward);
            }
            else
            {
                OnComplete(false, new GeneralReward());
            }
        }

        public SportsTimeTicks GetFrequency()
        {
            return storeOfferState.GetOfferData(offerKey).frequency;
        }
    }
}
