/*
 * Pools card proxies: Start spawns 60 from the prefab under this object, GetCardProxy moves one
 * from the free list to the used list, and ReturnProxyAndCard hands any docked card back to
 * CardManager, resets the proxy and frees it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardProxyManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null for code that runs earlier.
    /// </summary>
    public static CardProxyManager Instance;

    public GameObject Prefab_ProxyCard;

    private List<CardProxy> _availableCardProxys = new List<CardProxy>();
    private List<CardProxy> _usedCardProxys = new List<CardProxy>();

	// Use this for initialization
	void Start ()
    {
        Instance = this;
        SpawnProxyCard(60);
	}

    public CardProxy GetCardProxy()
    {
        // With no free proxies the assert only logs, and indexing element 0 below throws.
        if (_availableCardProxys.Count == 0)
        {
            Debug.Assert(false, "Out of card proxys!");
        }

        CardProxy proxy = _availableCardProxys[0];
        _availableCardProxys.Remove(proxy);
        _usedCardProxys.Add(proxy);
        return proxy;
    }

    public CardProxy GetCardProxy(Transform newParent)
    {
        CardProxy proxy = GetCardProxy();
        // Parents without keeping world position, then clears the callback, scale, rotation and
        // position.
        proxy.transform.SetParent(newParent, false);
        ResetCardProxy(proxy);

        return proxy;
    }

    public void ReturnProxyAndCard(CardProxy cardProxy)
    {
        cardProxy.transform.SetParent(transform);
        // The card goes back to CardManager before ReleaseDockedCard lets the subclass drop its
        // reference.
        if (cardProxy.GetDockedPlayerCardView() != null)
        {
            CardManager.Instance.ReturnCard(cardProxy.GetDockedPlayerCardView());
            cardProxy.ReleaseDockedCard();
        }
        ResetCardProxy(cardProxy);

        _usedCardProxys.Remove(cardProxy);
        _availableCardProxys.Add(cardProxy);
    }

    private void ResetCardProxy(CardProxy cardProxy)
    {
        cardProxy.ClearCallback();

        RectTransform rect = cardProxy.RectTransform();
        rect.localScale = Vector3.one;
        rect.localRotation = Quaternion.identity;
        rect.anchoredPosition3D = Vector3.zero;
    }

    private void SpawnProxyCard(int numProxyCards)
    {
        for (int i = 0; i < numProxyCards; i++) 
        {
            GameObject go = Instantiate(this.Prefab_ProxyCard);
            go.transform.SetParent(transform, true);
            CardProxy proxy = go.GetComponent<CardProxy>();

            _availableCardProxys.Add(proxy);
        }
    }
}
