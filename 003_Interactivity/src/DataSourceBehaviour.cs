/*
 * Base component for data sources that live on a scene object and give a scroller its items, item
 * sizes and breadcrumb markers through IScrollerDataSource.
 */
using UnityEngine;

public abstract class DataSourceBehaviour : MonoBehaviour, IScrollerDataSource 
{
	public abstract bool Initialized { get; }
	public abstract void Initialize();
	public abstract int GetItemCount();
	public abstract ScrollItemBehavior GetItem(int index);
	public abstract ScrollItemBehavior[] GetItems();
	public abstract BreadcrumbItemBehaviour[] GetBreadcrumbItems();
	public abstract void DestroyBreadcrumbItems();
	public abstract void RemoveItem(int index);
	public abstract void UpdateItem(int index, ScrollItemBehavior item);
	public abstract Vector2 GetItemSize(int index);
}
