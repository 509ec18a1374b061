/*
 * Store entry whose transaction hands its item to PurchaseManager to start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class IAPUICurrencyItem : IAPUIItem
{
	public PurchasableItem item { get; set; }


	public override void PerformTransaction()
	{
		PurchaseManager.Instance.StartTransaction(item);
	}
}
