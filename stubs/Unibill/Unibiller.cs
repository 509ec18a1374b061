// Stand-in for Unibill's Unibiller (billing). No store is reached: Initialise lists the items of Unibill's
// inventory resource "unibillInventory.json" (purchasableItems: id -> { platforms: { <BillingPlatform>:
// { <store>Id: local id } } }; an item with no entry for the platform keeps its id as local id), and every
// purchase is answered unpaid through onPurchaseFailed during the next engine frame. Only a test's own call
// to MarkPaidForTest lets the next purchase of that item complete (onPurchaseCompleteEvent).
using System;
using System.Collections.Generic;
using System.Text.Json;
using Unibill.Impl;
using UnityEngine;

public class Unibiller
{
    const string InventoryResource = "unibillInventory.json";

    static List<PurchasableItem> items;
    static readonly HashSet<string> paidForTest = new HashSet<string>();

    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseFailed;

    /// <summary>The store of the running platform, as Unibill picks it.</summary>
    public static BillingPlatform BillingPlatform
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return BillingPlatform.GooglePlay;
                case RuntimePlatform.IPhonePlayer:
                    return BillingPlatform.AppleAppStore;
                case RuntimePlatform.OSXPlayer:
                    return BillingPlatform.MacAppStore;
                default:
                    return BillingPlatform.UnityEditor;
            }
        }
    }

    public static void Initialise()
    {
        items = ReadInventory();
    }

    /// <summary>The item with this store id, or null.</summary>
    public static PurchasableItem GetPurchasableItemByLocalId(string localId)
    {
        if (items != null)
        {
            foreach (PurchasableItem item in items)
            {
                if (item.LocalId == localId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public static void initiatePurchase(PurchasableItem purchasable, string developerPayload = "")
    {
        BillingFrameQueue.Enqueue(() =>
        {
            if (purchasable != null && items != null && paidForTest.Remove(purchasable.LocalId))
            {
                if (onPurchaseCompleteEvent != null)
                {
                    onPurchaseCompleteEvent(new PurchaseEvent(purchasable, string.Empty));
                }
            }
            else if (onPurchaseFailed != null)
            {
                onPurchaseFailed(purchasable);
            }
        });
    }

    /// <summary>
    /// For tests only: the next purchase of the item with this store id completes as paid.
    /// </summary>
    public static void MarkPaidForTest(string localId)
    {
        paidForTest.Add(localId);
    }

    static List<PurchasableItem> ReadInventory()
    {
        List<PurchasableItem> result = new List<PurchasableItem>();
        TextAsset inventory = Resources.Load<TextAsset>(InventoryResource);
        if (inventory == null)
        {
            Debug.LogWarning("Unibill: no " + InventoryResource + " resource, no purchasable items");
            return result;
        }

        using (JsonDocument document = JsonDocument.Parse(inventory.text))
        {
            JsonElement purchasableItems;
            if (!document.RootElement.TryGetProperty("purchasableItems", out purchasableItems))
            {
                return result;
            }
            foreach (JsonProperty entry in purchasableItems.EnumerateObject())
            {
                string localId = entry.Name;
                JsonElement platforms, platform;
                if (entry.Value.TryGetProperty("platforms", out platforms) &&
                    platforms.TryGetProperty(BillingPlatform.ToString(), out platform) &&
                    platform.ValueKind == JsonValueKind.Object)
                {
                    foreach (JsonProperty id in platform.EnumerateObject())
                    {
                        if (id.Value.ValueKind == JsonValueKind.String && !string.IsNullOrEmpty(id.Value.GetString()))
                        {
                            localId = id.Value.GetString();
                            break;
                        }
                    }
                }
                result.Add(new PurchasableItem(localId));
            }
        }
        return result;
    }
}
