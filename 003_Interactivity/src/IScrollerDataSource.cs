/*
 * Declares the data a scroller pulls its items from: an item count, items by index or as an array,
 * a size for each index, and updating or removing an item in place. It also hands out breadcrumb
 * items and can destroy them.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
///
///  ScrollerDataSource - An interface for handling data for a scroller
///
///////////////////////////////////////////////////////////////////////////////

public interface IScrollerDataSource
{
  int GetItemCount();
  ScrollItemBehavior GetItem(int index);
  ScrollItemBehavior[] GetItems();
  BreadcrumbItemBehaviour[] GetBreadcrumbItems();
  void DestroyBreadcrumbItems();
  void RemoveItem(int index);
  void UpdateItem(int index, ScrollItemBehavior item);
  /// <summary>
  /// Size is asked per index, so items can differ in size.
  /// </summary>
  Vector2 GetItemSize(int index);
}
