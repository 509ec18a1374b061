/*
 * A breadcrumb UI item that reports its own index through a callback when interacted with. It
 * restyles its graphic from tuning values, based on whether it is highlighted and whether an
 * attached card shows a badge. Set supplies the index and callback, SetCard supplies the card that
 * Refresh and TrySetupCard read, and BreadcrumbUtil builds an item from a prefab and does both
 * parenting and card attachment.
 */
using dalnevex.soccer;
using System;
using UnityEngine;
using UI = UnityEngine.UI;
using dortelor.loaders.images;

public class BreadcrumbItemBehaviour : MonoBehaviour 
{
    int _index;
    Action<int> _interactCB;
    [SerializeField] UI.Graphic _graphic;
    BreadcrumbCardBase _card;
    /// <summary>
    /// Overwritten and reused on each Refresh call rather than created anew.
    /// </summary>
    Vector3 _cachedBreadcrumbScale = new Vector3();
    ZendaTro.ColorData _cachedBreadcrumbColor = new ZendaTro.ColorData();
    public void OnInteract()
    {
        // Until Set has supplied a callback, interaction does nothing.
        if (_interactCB != null)
        {
            _interactCB(_index);
        }
    }
    public void Set(int index, Action<int> onInteractCB)
    {
        _index = index;        
        _interactCB = onInteractCB;
    }

    public static void TryHaptics()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        if (Manager<GameStateManager>.Instance.tuning.clientdisplay.BreadcrumbHaptics)
        {
            Handheld.Vibrate();
        }
    }

    public void Refresh(bool highlighted)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);

        var tuning = Manager<GameStateManager>.Instance.tuning;

        // The badge state can only come from an attached card, so without one the default scale
        // and color are used.
        var badged = _card != null && _card.GetIsBadgeVisible();
        var scale = badged ? tuning.clientdisplay.BreadcrumbBadgeScale : tuning.clientdisplay.BreadcrumbDefaultScale;
        // Only X and Y are scaled; Z stays at 1.
        _cachedBreadcrumbScale.Set(scale, scale, 1);
        _graphic.transform.localScale = _cachedBreadcrumbScale;
        
        if (highlighted)
        {
            _cachedBreadcrumbColor.setFromArray(tuning.clientdisplay.BreadcrumbHighlightColor);
            // The tick sound plays only when the current color differs from the highlight color,
            // so refreshing an already highlighted item is silent. Highlight wins over badge for
            // color, while scale still follows the badge.
            if (_graphic.color != ImageCombiner.ToUnityColor(_cachedBreadcrumbColor))
            {
                AudioController.Play("ScrollerTick");
            }
        }
        else if (badged)
        {
            _cachedBreadcrumbColor.setFromArray(tuning.clientdisplay.BreadcrumbBadgeColor);
        }
        else
        {
            _cachedBreadcrumbColor.setFromArray(tuning.clientdisplay.BreadcrumbDefaultColor);
        }

        _graphic.color = ImageCombiner.ToUnityColor(_cachedBreadcrumbColor);
    }

    public void TrySetupCard()
    {
        if (_card != null)
        {
            _card.Setup();
        }
    }

    public void SetCard(BreadcrumbCardBase card)
    {
        _card = card;
    }
}

public static class BreadcrumbUtil
{
    public static BreadcrumbItemBehaviour CreateBreadcrumb(BreadcrumbItemBehaviour prefab, Transform prefabParent, string nameSuffix, BreadcrumbCardBase card) 
    {
        BreadcrumbItemBehaviour breadcrumb = null;
        // Returns null when the prefab or parent is missing.
        if (prefab != null && prefabParent != null)
        {
            breadcrumb = (BreadcrumbItemBehaviour)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            breadcrumb.name += (String.IsNullOrEmpty(nameSuffix) ? String.Empty : nameSuffix);
            // Passing false keeps the local transform, so the zero position becomes the position
            // relative to the new parent.
            breadcrumb.transform.SetParent(prefabParent, false);
            breadcrumb.SetCard(card);
        }
        return breadcrumb;
    }
}
