/*
 * Store card whose offer badge shows only when the highest-priority offer exists, repeats and can
 * be claimed right now; a click opens the store on the Specials tab.
 */
using ZendaTro;
using System;
using UnityEngine;
using ClientInterfaces;

public class PlayModeStoreCard : PlayModeCard
{
	[SerializeField]
	private GameObject AvailableOfferBadge;

	protected override PlayModeCard.Type GetType()
	{
		return PlayModeCard.Type.Store;
	}

	protected override void OnSetup()
	{
		IStoreOffer highestPriorityOffer = InterfaceInjector.GetInterface<IStoreOfferModel>().GetHighestPriorityOffer();
		if (highestPriorityOffer != null && this.AvailableOfferBadge != null && highestPriorityOffer.IsOfferRepeating() && highestPriorityOffer.CanClaimOffer() == StoreOfferClaimResult.OK)
		{
			this.AvailableOfferBadge.gameObject.SetActive(true);
		}
		else if (this.AvailableOfferBadge != null)
		{
			this.AvailableOfferBadge.gameObject.SetActive(false);
		}
	}

	public override void Refresh()
	{
		this.OnSetup();
	}

	public override void OnClick()
	{
		ScreenManager.Instance.GoToStore(StoreIAPTabType.Specials);
		base.OnClick();
	}
}
