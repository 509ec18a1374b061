/*
 * Declares what a store offer exposes: eligibility and timing queries, its cost and reward data,
 * view data, and a claim whose outcome arrives through a callback.
 */
using System;
using System.Collections.Generic;

namespace ClientInterfaces {

	public interface IStoreOffer
	{
		bool IsOfferRepeating();

		ZendaTro.StoreOfferClaimResult CanClaimOffer();

		DateTime GetOfferCoolDown();

		DateTime GetOfferExpireTime();

		string GetOfferCardPack();

		string GetIAPStoreItem();

		OfferViewInstance GetViewData();

		Dictionary<ZendaTro.CurrencyType, string> GetItemCost();

		/// <summary>
		/// The claim returns nothing; its outcome arrives through OnComplete as a success flag and
		/// a reward.
		/// </summary>
		void ClaimOffer(bool fromStore, Action<bool, ZendaTro.GeneralReward> OnComplete);

		ZendaTro.GeneralReward GetRewardItems();

		ZendaTro.SportsTimeTicks GetFrequency();
	}
}
