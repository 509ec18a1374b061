/*
 * Wraps an array of GameObjects as items for a scroller, giving each one a ScrollItemBehavior and,
 * when both a breadcrumb prefab and a parent are passed, creating one breadcrumb per item. The
 * constructor fills both arrays index by index, so breadcrumb i starts out paired with item i. The
 * count, lookup, replace and size queries all read the current item array. RemoveItem rebuilds
 * only the item array, and DestroyBreadcrumbItems destroys the breadcrumb objects and clears that
 * array.
 */
using UnityEngine;

public class ScrollerDataSource : IScrollerDataSource 
{

	/// <summary>
	/// Current item components in scroll order; RemoveItem replaces this with a new, shorter array.
	/// </summary>
	private ScrollItemBehavior[] _Items;
    /// <summary>
    /// Null unless the constructor received both a prefab and a parent, and null again after
    /// DestroyBreadcrumbItems.
    /// </summary>
    private BreadcrumbItemBehaviour[] breadcrumbPrefabInstances;

    /// <summary>
    /// Scroller Data Source implementation
    /// </summary>
    /// <param name="items"> The items structures that will be stored as references</param>
    public ScrollerDataSource(GameObject[] items, BreadcrumbItemBehaviour prefab = null, Transform prefabParent = null)
    {
        // Save Items
        _Items = new ScrollItemBehavior[items.Length];

        // Process Ready Cache
        bool bBreadcrumbsCreated = prefab != null && prefabParent != null;
        if(bBreadcrumbsCreated)
        {
            breadcrumbPrefabInstances = new BreadcrumbItemBehaviour[items.Length];
        }

        for (int i = 0; i < items.Length; i ++)
        {
            _Items[i] = items[i].AddMissingComponent<ScrollItemBehavior>();
            if(bBreadcrumbsCreated)
            {
                // Breadcrumbs are named from a 1-based index, so item 0 gets "_1" and item 2 gets
                // "_3"; each one receives the item's BreadcrumbCardBase, which is null if the item
                // has none.
                breadcrumbPrefabInstances[i] = BreadcrumbUtil.CreateBreadcrumb(prefab, prefabParent, "_" + (i+1).ToString(), items[i].GetComponent<BreadcrumbCardBase>());
            }
        }
    }

    public int GetItemCount()
    {
        // Return Count
        return _Items.Length;
    }

    public ScrollItemBehavior GetItem(int index)
    {
        // Return Item
        return _Items[index];
    }

    public ScrollItemBehavior[] GetItems()
    {
        // Return items
        return _Items;
    }

    public BreadcrumbItemBehaviour[] GetBreadcrumbItems()
    {
        return breadcrumbPrefabInstances;
    }

    public void RemoveItem(int index)
    {
        // Copies every item except the one at index into an array one shorter: with 4 items and
        // index 1, temp ends up holding items 0, 2 and 3 in that order. The index must be in
        // range.
        ScrollItemBehavior[] temp = new ScrollItemBehavior[_Items.Length - 1];

        // Remove Item
        int j = 0;
        for (int i = 0; i < _Items.Length; i ++)
        {
            if (i != index) temp[j++] = _Items[i];
        }

        _Items = temp;
    }

    public void UpdateItem(int index, ScrollItemBehavior item)
    {
        // Update item
        _Items[index] = item;
    }
		
    /// <summary>
    /// The size is the RectTransform's sizeDelta, which matches the on-screen size only when the
    /// anchors are together.
    /// </summary>
    public Vector2 GetItemSize(int index)
    {
        // Return Item Size
        return _Items[index].RectTransform().sizeDelta;
    }

    public void DestroyBreadcrumbItems()
    {
        if(breadcrumbPrefabInstances != null)
        {
            for(int i = 0; i < breadcrumbPrefabInstances.Length; ++i)
            {
                GameObject.Destroy(breadcrumbPrefabInstances[i].gameObject);
            }
            // Nulling the array after destroying makes a second call do nothing.
            breadcrumbPrefabInstances = null;
        }
    }
}
