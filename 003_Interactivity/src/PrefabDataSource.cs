/*
 * Gives a scroller a fixed set of items taken from a serialized array. Initialize either
 * instantiates each entry or uses it directly, and gives it a ScrollItemBehavior. When both
 * breadcrumb fields are set, it also makes one breadcrumb per item. The queries assume Initialize
 * has already run, and removing or updating items does nothing.
 */
using UnityEngine;

class PrefabDataSource : DataSourceBehaviour 
{
	/// <summary>
	/// When false, the array entries themselves become the scroll items, with no copies made.
	/// </summary>
	[SerializeField] private bool instanceItems = true;
	[SerializeField] private GameObject[] items;
	[SerializeField] private BreadcrumbItemBehaviour breadcrumbPrefab;
	[SerializeField] private Transform breadcrumbParent;

	private ScrollItemBehavior[] prefabInstances;
	private bool initialized;
	private BreadcrumbItemBehaviour[] breadcrumbPrefabInstances;

	public override void Initialize()
	{
		// Breadcrumbs need both a prefab and a parent; if either is missing, the breadcrumb array
		// stays unset and GetBreadcrumbItems returns null.
		bool breadcrumbsEnabled = breadcrumbParent != null && breadcrumbPrefab != null;
		if(breadcrumbsEnabled)
		{
			breadcrumbPrefabInstances = new BreadcrumbItemBehaviour[items.Length];
		}
		prefabInstances = new ScrollItemBehavior[items.Length];
		for(int i = 0; i < items.Length; i++)
		{
			GameObject item = null;
			if(instanceItems)
			{
				item = (GameObject)GameObject.Instantiate(items[i],Vector3.zero,Quaternion.identity);
			}
			else
			{
				item = items[i];
			}
			// Entries that already have a ScrollItemBehavior keep it, so prefabs with a subclass
			// work as they are.
			ScrollItemBehavior itemBehavior = item.AddMissingComponent<ScrollItemBehavior>();
			prefabInstances[i] = itemBehavior;
			if(breadcrumbsEnabled)
			{
				// Breadcrumbs are numbered from 1, giving the suffixes "_1", "_2", and so on, and
				// each one is linked to its item's BreadcrumbCardBase.
				breadcrumbPrefabInstances[i] = BreadcrumbUtil.CreateBreadcrumb(breadcrumbPrefab, breadcrumbParent, "_"+(i+1).ToString(), prefabInstances[i].GetComponent<BreadcrumbCardBase>());
			}
		}
		initialized = true;
	}

	public override bool Initialized {
		get {
			return this.initialized;
		}
	}

	public override int GetItemCount()
	{
		return prefabInstances.Length;
	}

	public override ScrollItemBehavior GetItem(int index)
	{
		return prefabInstances[index];
	}

	public override ScrollItemBehavior[] GetItems()
	{
		return prefabInstances;
	}

	public override BreadcrumbItemBehaviour[] GetBreadcrumbItems()
	{
		return breadcrumbPrefabInstances;
	}

	public override void DestroyBreadcrumbItems()
	{}

	public override void RemoveItem(int index)
	{}

	public override void UpdateItem(int index, ScrollItemBehavior item)
	{}

	public override Vector2 GetItemSize(int index)
	{
		// The size comes from each instance's own RectTransform, so items may differ in size.
		return prefabInstances[index].RectTransform().sizeDelta;
	}
}
