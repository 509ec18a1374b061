/*
 * Tracks a user's store offers. Finished offer keys go in completedOffers, and offers in progress
 * get an OfferState copied from tuning data by CreateOfferState and kept in activeOffers.
 * CanClaimOffer checks in order: completed, then an active state's own window, cooldown and expiry
 * checks, otherwise the tuning window alone. It returns OK_Unstarted when an offer has no state
 * yet but is inside its window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    public class StoreOfferState : Document
    {
        [JsonProperty]
        public List<string> completedOffers = new List<string>();
        [JsonProperty]
        public hhDictionary<string, OfferState> activeOffers = new hhDictionary<string, OfferState>();
        /// <summary>
        /// Extra tick subtracted when backdating lastTimeClaimed, so the inclusive cooldown test in
        /// CanClaim is already false at exactly startTime.
        /// </summary>
        private int EnsureClaimableSafety = 1;

        public class OfferState
        {
            [JsonProperty]
            public bool repeat;
            [JsonProperty]
            public SportsTimeTicks startTime;
            [JsonProperty]
            public SportsTimeTicks endTime;
            [JsonProperty]
            public SportsTimeTicks frequency;
            [JsonProperty]
            public SportsTimeTicks offerLimit;
            [JsonProperty]
            public string reward;
            [JsonProperty]
            public string packView;
            [JsonProperty]
            public string titleLoc;
            [JsonProperty]
            public string descLoc;
            [JsonProperty]
            public string notifLoc;
            [JsonProperty]
            public int priority;
            [JsonProperty]
            public string IAPStoreItem;
            [JsonProperty]          
            public SportsTimeTicks lastTimeClaimed;
            [JsonProperty]
            public SportsTimeTicks timeOfferStarted;
            [JsonProperty]
            public int ClaimedCount;
            [JsonProperty]
            public GeneralReward generalRewards;

            public StoreOfferClaimResult CanClaim(SportsTimeTicks currentTime)
            {
                // A default DateTime on either bound leaves that side open; because && binds
                // tighter than ||, each side is checked as its own bound.
                if (endTime.DateTime != default(DateTime) && currentTime >= endTime ||
                    startTime.DateTime != default(DateTime) && currentTime < startTime)
                {
                    return StoreOfferClaimResult.InvalidTime;
                }
                // The repeat test is inclusive: at exactly lastTimeClaimed + frequency the offer
                // is still on cooldown. For one-shot offers the instant timeOfferStarted +
                // offerLimit already counts as expired.
                if (repeat)
                {
                    // eg: checking if a daily refresh offer is on cooldown
                    if (currentTime <= lastTimeClaimed + frequency)
                    {
                        return StoreOfferClaimResult.OfferOnCoolDown;
                    }
                }
                else
                {
                    // eg: checking if a time limited offer is expired
                    if (currentTime >= timeOfferStarted + offerLimit)
                    {
                        return StoreOfferClaimResult.OfferExpired;
                    }
                }
                return StoreOfferClaimResult.OK;
            }

        }

        /// <summary>
        /// Copies the tuning entry for offerKey into a new OfferState and registers it under that
        /// key. OfferLimit and Frequency are carried over through their Ticks, and the claim count
        /// starts at zero.
        /// </summary>
        public void CreateOfferState(string offerKey, StoreOfferTuningData tuning, GeneralReward reward, SportsTimeTicks startTime)
        {
            // create new offer state.  just an abstraction of our Tuning File written in code
            var offerState = new OfferState();

            StoreOfferTuningData.OfferData data = tuning.OffersList[offerKey];

            offerState.repeat = data.Repeat;
            offerState.offerLimit = new SportsTimeTicks(data.OfferLimit.Ticks);
            offerState.frequency = new SportsTimeTicks(data.Frequency.Ticks);

            offerState.timeOfferStarted = startTime;
            offerState.ClaimedCount = 0;
            // Example: start 1000 ticks and frequency 100 give lastTimeClaimed 899, so the
            // cooldown ends at 999 and the offer is claimable at 1000.
            offerState.lastTimeClaimed = new SportsTimeTicks((long)startTime - (long)offerState.frequency - EnsureClaimableSafety);
            // need this to be instant claimable during initial state.  see CanClaim

            offerState.packView = data.PackView;
            offerState.titleLoc = data.OfferTitle;
            offerState.descLoc = data.OfferDesc;
            offerState.notifLoc = data.NotifMsg;
            offerState.priority = data.Priority;
            offerState.reward = data.Reward;
            offerState.IAPStoreItem = data.IAPStoreItem;

            // These set the absolute window checked first in CanClaim, which treats a bound whose
            // DateTime is default as open.
            offerState.startTime = new SportsTimeTicks(data.StartTime);
            offerState.endTime = new SportsTimeTicks(data.EndTime);

            offerState.generalRewards = reward;

            // add it to our user state kv store
            this.activeOffers.Add(offerKey, offerState);
        }

        /// <summary>
        /// An offer key that is both completed and active reports OfferClaimed, because
        /// completedOffers is checked before any active state.
        /// </summary>
        public StoreOfferClaimResult CanClaimOffer(string offerKey, long currentTicks, StoreOfferTuningData tunningData)
        {
            var currentTime = new SportsTimeTicks(currentTicks);
            // has the offer already been claimed?
            if (completedOffers.Contains(offerKey))
            {
                return StoreOfferClaimResult.OfferClaimed;
            }

            if (activeOffers.ContainsKey(offerKey))
            {
                var offerState = this.activeOffers[offerKey];
                return offerState.CanClaim(currentTime);
            }
            
            // With no state yet, only the tuning window applies, because no cooldown or expiry has
            // begun; offerKey must exist in tunningData.OffersList.
            StoreOfferTuningData.OfferData data = tunningData.OffersList[offerKey];
            var endTime = new SportsTimeTicks(data.EndTime);
            var startTime = new SportsTimeTicks(data.StartTime);

            // The same window test as CanClaim, written as the passing condition: each bound is
            // either open or not yet crossed.
            if ((endTime.DateTime == default(DateTime) || currentTime < endTime) && 
                (startTime.DateTime == default(DateTime) || currentTime >= startTime))
            {
                return StoreOfferClaimResult.OK_Unstarted;
            }

            return StoreOfferClaimResult.InvalidTime;           
        }

        public bool HasOfferData(string offerKey)
        {
            return activeOffers.ContainsKey(offerKey);
        }

        /// <summary>
        /// Unlike indexing activeOffers directly, a missing key raises ArgumentException naming the
        /// key; HasOfferData can be checked first.
        /// </summary>
        public OfferState GetOfferData(string offerKey)
        {
            if (activeOffers.ContainsKey(offerKey))
            {
                return this.activeOffers[offerKey];
            }

            throw new ArgumentException("Offer string Does not Exist: " + offerKey, "offerKey");
        }
    }
}
