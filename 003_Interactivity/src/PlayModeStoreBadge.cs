/*
 * Store offer badge: on enable it takes the highest-priority offer, and if that offer exists and
 * does not repeat, it refreshes every second to show the offer's title and time left. Otherwise
 * the badge hides itself.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using ClientInterfaces;
using ZendaTro;

public class PlayModeStoreBadge : PlayModeBadge
{
	[SerializeField]
	private Sprite Img;

	[SerializeField]
	private TextMeshProUGUI RemainingTime;

	private IStoreOffer _Model;

	private void OnEnable()
	{
		this._Model = InterfaceInjector.GetInterface<IStoreOfferModel>().GetHighestPriorityOffer();
		if (this._Model != null && !this._Model.IsOfferRepeating())
		{
			base.StartCoroutine(this.StartRefreshing());
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing here, since updates come from StartRefreshing.
	/// </summary>
	protected override void OnRepeat()
	{
	}

	private void OnDisable()
	{
		base.StopCoroutine(this.StartRefreshing());
	}

	private void Refresh()
	{
		if (this._Model == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		StoreOfferClaimResult storeOfferClaimResult = this._Model.CanClaimOffer();
		if (storeOfferClaimResult != StoreOfferClaimResult.OK)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			if (this._Model.IsOfferRepeating())
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				this.Title.text = LocalizationHelper.Localize(this._Model.GetViewData().TitleLoc, "Special Offers");
				if (this.RemainingTime != null)
				{
					// The time left is the expiry minus the current server time, formatted on each
					// tick, and the text field is optional.
					this.RemainingTime.text = TimeSpanFormatHelper.Format(this._Model.GetOfferExpireTime() - ServerTime.UtcNow);
				}
			}
		}
	}

	private IEnumerator StartRefreshing()
	{
		// Refresh runs at once, then after each one-second WaitForSeconds, which uses scaled time.
		for (;;)
		{
			this.Refresh();
			yield return new WaitForSeconds(1f);
		}
	}

	public override void OnClick()
	{
		// Without an offer, a click does nothing.
		if (this._Model != null)
		{
			Debug.Assert(this._Model != null, "No offer exists to be shown!!!");
			ModalDialogManager.Instance.ShowOfferPackDialog(this._Model);
		}
	}
}
