using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Intended for use/reuse with a ScrollViewIAPUIItemList in UIScreen_Store
/// </summary>
public abstract class IAPUIItem : MonoBehaviour
{
	protected UIScreen_Store _store;
	public StoreIAPTabType TabType { get; private set; }
	protected TextMeshProUGUI _nameLabel;
	protected Image _backingSprite;

	/// <summary>
	/// Must run before a click, or OnClick has no store to report to.
	/// </summary>
	public void Initialize(UIScreen_Store store, StoreIAPTabType tabType)
	{
		_store = store;
		TabType = tabType;
	}

	//abstract since often this will be per item specific
	public abstract void PerformTransaction();

	/// <summary>
	/// Only reports the click; the store decides whether PerformTransaction runs.
	/// </summary>
	private void OnClick() {
		_store.IAPItemClicked(this);
	}
}
