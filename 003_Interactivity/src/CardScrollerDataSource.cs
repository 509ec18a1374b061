/*
 * Feeds a scroller with player data and a fixed pool of card view items, all reporting one shared
 * size. GetItem takes the data at an index and reuses the first inactive pooled item, or fills an
 * empty slot with a proxy from CardProxyManager. Terminate deactivates and returns every pooled
 * proxy and drops the data. Initialize must run before counts or lookups, since the data list
 * starts out null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardScrollerDataSource : IScrollerDataSource
{
    private List<ZendaTro.PlayerData> dataItems;
    private ScrollItemBehavior[] viewItems;

    public List<ZendaTro.PlayerData> DataItems
    {
        get
        {
            return dataItems;
        }
    }
    
    public Vector2 CardSize { get; set; }

    public CardScrollerDataSource(int viewItemCount)
    {
        // The pool size is fixed here, so at most this many view items exist.
        viewItems = new ScrollItemBehavior[viewItemCount];
    }

    public void Initialize(IEnumerable<ZendaTro.PlayerData> playerData, Vector2 cardSize)
    {
        // ToList makes a new list, so RemoveItem does not change the caller's collection.
        dataItems = playerData.ToList();
        CardSize = cardSize;
    }

    public void Terminate()
    {
        for (int i = 0; i < viewItems.Count(); i++)
        {
            var viewItem = viewItems[i];
            if (viewItem != null)
            {
                viewItem.ItemActive = false;
                var cardProxy = viewItem.GetComponent<CardProxy>();
                // The proxy and its card go back to the manager, and the slot is cleared so a
                // later lookup fetches a fresh one.
                CardProxyManager.Instance.ReturnProxyAndCard(cardProxy);
                viewItems[i] = null;
            }
        }

        dataItems = null;
    }
    
    public int GetItemCount()
    {
        return dataItems.Count;
    }

    public ScrollItemBehavior GetItem(int index)
    {
        ZendaTro.PlayerData playerData = dataItems[index];
        ScrollItemBehavior behavior = GetNextViewItem(playerData);

        return behavior.GetComponent<ScrollItemBehavior>();
    }

    private ScrollItemBehavior GetNextViewItem(ZendaTro.PlayerData playerData)
    {
        // Slots are scanned in order. The first empty slot gets a new proxy with a full update;
        // the first inactive item gets a minimal update. Example: with slot 0 active and slot 1
        // inactive, slot 1 is reused. If every slot holds an active item, null is returned.
        for (int i = 0; i < viewItems.Count(); i++)
        {
            CardScrollItemBehavior item = viewItems[i] != null ? viewItems[i].GetComponent<CardScrollItemBehavior>() : null;
            if (item == null)
            {
                CardProxy cardProxy = CardProxyManager.Instance.GetCardProxy();
                item = cardProxy.GetComponent<CardScrollItemBehavior>();
                item.UpdatePlayerCardData(playerData, false);
                viewItems[i] = item;
                return item;
            }
            else if (!item.ItemActive)
            {
                item.UpdatePlayerCardData(playerData, true);
                return item;
            }
        }

        return null;
    }

    public ScrollItemBehavior[] GetItems()
    {
        return viewItems;
    }

    public BreadcrumbItemBehaviour[] GetBreadcrumbItems()
    {
        return null;
    }

    public void DestroyBreadcrumbItems()
    {

    }

    public void RemoveItem(int index)
    {
        // Only the data list shrinks; pooled views are left as they are.
        dataItems.RemoveAt(index);
    }

    public void UpdateItem(int index, ScrollItemBehavior item)
    {
        var cardItem = item.GetComponent<CardScrollItemBehavior>();
        // Always a full update, so the view shows the data now at that index.
        cardItem.UpdatePlayerCardData(dataItems[index], false);
    }

    public Vector2 GetItemSize(int index)
    {
        return CardSize;
    }
}
