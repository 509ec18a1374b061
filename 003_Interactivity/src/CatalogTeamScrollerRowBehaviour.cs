/*
 * Places catalog card proxies in a horizontal row under this object. Each spawned proxy is
 * positioned from the one spawned before it, then wired to the select action and added to the
 * list.
 */
using ZendaTro;
using UnityEngine;
using System;
using System.Collections.Generic;

public class CatalogTeamScrollerRowBehaviour : MonoBehaviour
{
	private const int CARD_OFFSET = 100;
	private Vector2 INITIAL_CARD_LOCAL_POSITION = new Vector2(-356,0);
	private List<CardProxyCatalogCountry> _cardProxys = new List<CardProxyCatalogCountry>();

    public CardProxyCatalogCountry SpawnCardProxy(
		GameObject cardProxyPrefab, 
		Action<PlayerCardView> onCardSelect)
	{
		GameObject cardProxyGO = (GameObject)GameObject.Instantiate(
			cardProxyPrefab, 
			Vector3.zero,
			Quaternion.identity);
		
		// Positioning has to happen before the Add below, because SetupCardProxy uses the list's
		// last entry as the previous card.
		SetupCardProxy(cardProxyGO);

		var cardProxy = cardProxyGO.GetComponent<CardProxyCatalogCountry>();

		cardProxy.Setup(onCardSelect);

		_cardProxys.Add(cardProxy);

		return cardProxy;
	}

	private void SetupCardProxy(GameObject cardProxyGO)
	{
		// Parenting with worldPositionStays false, then resetting scale and position, keeps the
		// instance from carrying over its spawn transform.
		cardProxyGO.transform.SetParent(this.transform, false);       
		cardProxyGO.transform.localScale = Vector3.one;              
		cardProxyGO.RectTransform().anchoredPosition3D = Vector3.zero;    

		Vector2 cardLocalPos = Vector2.zero;

		// The first card goes at (-356,0) and each later one 100 units right of the previous, so
		// the third lands at x = -156.
		if (_cardProxys.Count == 0)
		{
			cardLocalPos = INITIAL_CARD_LOCAL_POSITION;
		}
		else
		{
			Vector3 posPreviousCard = _cardProxys[_cardProxys.Count -1].GetComponent<RectTransform>().anchoredPosition;
			cardLocalPos = posPreviousCard;
			cardLocalPos.x += CARD_OFFSET;
		}

		cardProxyGO.GetComponent<RectTransform>().anchoredPosition = cardLocalPos;
	}
}
