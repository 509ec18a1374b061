using System;
using System.Collections.Generic;
using ClientInterfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;
using dalnevex.soccer;

/// <summary>
/// One special offer: title, description, rewards, price and time left, with its buy button. The
/// store shows pooled copies in its offer scroller; the offer pack dialog shows one with fromDialog
/// set. Buying claims the offer and shows its reward; an offer sold for money is bought first.
/// </summary>
public class StoreOfferViewModel : ViewModelBase<IStoreOffer>
{
	private const string LOC_CATEGORY = "Special Offers";

	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI Description;
	[SerializeField] private TextMeshProUGUI Price;
	[SerializeField] private TextMeshProUGUI RemainingTime;
	[SerializeField] private StoreOfferSpotViewModel Rewards;
	[SerializeField] private Button BuyButton;

	private bool _fromDialog;
	private float _refreshDelay;

	/// <summary>
	/// Pool callbacks: a new copy gets its buy listener once, a spawned copy starts its countdown
	/// afresh, and a recycled copy gives back its reward cards.
	/// </summary>
	public static void sOnOfferCreate(Component offer)
	{
		StoreOfferViewModel viewModel = (StoreOfferViewModel)offer;
		viewModel.BuyButton.onClick.AddListener(viewModel.OnClickBuy);
	}

	public static void sOnOfferSpawn(Component offer)
	{
		((StoreOfferViewModel)offer)._refreshDelay = 0;
	}

	public static void sOnOfferRecycle(Component offer)
	{
		((StoreOfferViewModel)offer).Clear();
	}

	public override void Setup(IStoreOffer model)
	{
		Setup(model, false);
	}

	public void Setup(IStoreOffer model, bool fromDialog)
	{
		base.Setup(model);
		_fromDialog = fromDialog;

		OfferViewInstance view = model.GetViewData();
		SetText(Title, LocalizationHelper.Localize(view.TitleLoc, LOC_CATEGORY));
		SetText(Description, LocalizationHelper.Localize(view.DescLoc, LOC_CATEGORY));

		// A real money price wins over a game currency price.
		Dictionary<CurrencyType, string> costs = model.GetItemCost();
		string price;
		if (!costs.TryGetValue(CurrencyType.Real, out price))
		{
			foreach (string cost in costs.Values)
			{
				price = cost;
				break;
			}
		}
		SetText(Price, price);

		if (Rewards != null)
		{
			Rewards.Clear();
			Rewards.Setup(model.GetRewardItems());
		}

		if (fromDialog)
		{
			BuyButton.onClick.RemoveListener(OnClickBuy);
			BuyButton.onClick.AddListener(OnClickBuy);
		}

		RefreshTime();
	}

	public override void Clear()
	{
		base.Clear();
		if (Rewards != null)
		{
			Rewards.Clear();
		}
	}

	private void Update()
	{
		_refreshDelay += Time.deltaTime;
		if (_refreshDelay >= 1)
		{
			_refreshDelay = 0;
			RefreshTime();
		}
	}

	private void RefreshTime()
	{
		// A claimed one-time offer has no state left to count down.
		if (Model != null && RemainingTime != null && Model.CanClaimOffer() != StoreOfferClaimResult.OfferClaimed)
		{
			RemainingTime.text = TimeSpanFormatHelper.Format(Model.GetOfferExpireTime() - ServerTime.UtcNow);
		}
	}

	public void OnClickBuy()
	{
		// An offer that cannot be claimed now is neither sold nor claimed.
		if (Model == null || Model.CanClaimOffer() != StoreOfferClaimResult.OK)
		{
			return;
		}

		// An offer sold for money is claimed only once the purchase of its billing item is paid;
		// the purchase gives its goods.
		string storeItem = Model.GetIAPStoreItem();
		if (!string.IsNullOrEmpty(storeItem))
		{
			PurchaseManager.Instance.onPurchased += OnOfferPaid;
			PurchaseManager.Instance.onFailed += OnPurchaseEnded;
			PurchaseManager.Instance.StartTransaction(StoreOfferModel.StoreOffer.GetIAPPurchasableItem(GameStateManager.Instance.tuning, storeItem));
			return;
		}

		ClaimOffer();
	}

	private void OnOfferPaid(GeneralReward paid)
	{
		OnPurchaseEnded();
		ClaimOffer();
	}

	private void OnPurchaseEnded()
	{
		PurchaseManager.Instance.onPurchased -= OnOfferPaid;
		PurchaseManager.Instance.onFailed -= OnPurchaseEnded;
	}

	private void ClaimOffer()
	{
		Model.ClaimOffer(!_fromDialog, (bool success, GeneralReward reward) =>
		{
			if (success)
			{
				EventManager.Raise(new SyncCurrencyEvent());
				ScreenManager.Instance.PresentGeneralRewards(new List<GeneralReward>() { reward });
			}
		});
	}
}
