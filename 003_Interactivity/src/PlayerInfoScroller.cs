/*
 * Horizontal card carousel: Setup lays out small card proxies for the team's other players beside
 * the large highlighted card, OnValChange highlights whichever card is nearest world x = 0, and
 * CleanUp returns the proxies and restores the saved content size and position. Start must run
 * first, because it saves those defaults and creates the proxy list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaTro;

public class PlayerInfoScroller : MonoBehaviour
{
	/// <summary>
	/// The horizontal step between card proxies, and also the width added to the content for each
	/// spawned card.
	/// </summary>
	private const int CARD_OFFSET = 225;

	[SerializeField]
	private CardProxy CardProxyComp;

	private List<CardProxy> _usedCardProxys;

	private CardProxy _highlghtedCardProxy;

	private Vector2 _defaultContentSize = Vector3.zero;

	private Vector3 _defaultContentPosition = Vector3.zero;

	private CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null);

	public ScrollRect Scroller
	{
		get;
		private set;
	}

	public event Action<PlayerCardView> OnHighlightedCardChange;

	private void Start()
	{
		this.Scroller = base.GetComponent<ScrollRect>();
		this._defaultContentSize = this.Scroller.content.sizeDelta;
		this._defaultContentPosition = this.Scroller.content.transform.localPosition;
		this._highlghtedCardProxy = null;
		this._usedCardProxys = new List<CardProxy>();
	}

	public IEnumerator Setup(PlayerCardView card, Canvas _canvas)
	{
		this._highlghtedCardProxy = this.CardProxyComp;
		this.ScaleCard(this._highlghtedCardProxy);
		// Moved under the canvas while the content is resized, keeping its world position, and put
		// back under the content at the end.
		this.CardProxyComp.transform.SetParent(_canvas.transform, true);
		int offsetTotal = 0;
		int spawnedCards = 1;
		TeamData team = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetMyTeamData();
		List<string> _playerIDs = new List<string>();
		_playerIDs.AddRange(team.lineup.players);
		_playerIDs.AddRange(team.inventory.players);
		// Removes the selected player so it isn't spawned twice; Remove drops only the first
		// match.
		_playerIDs.Remove(card.GetId());
		this._initParams.Reset();
		this._initParams.Size = CardTypes.CardSize.Small;
		for (int i = 0; i < _playerIDs.Count; i++)
		{
			Vector3 proxyPosition = this.CardProxyComp.transform.localPosition;
			float x = proxyPosition.x;
			int num = CARD_OFFSET;
			int num2 = spawnedCards;
			spawnedCards = num2 + 1;
			// spawnedCards starts at 1, so the card at index i sits (i+1)·225 to the right of the
			// main proxy: the first at +225, the third at +675.
			proxyPosition.x = x + (float)(num * num2);
			CardProxy cardProxy = CardProxyManager.Instance.GetCardProxy(this.Scroller.transform);
			this._usedCardProxys.Add(cardProxy);
			cardProxy.transform.localPosition = proxyPosition;
			cardProxy.DockCard(_playerIDs[i], this._initParams);
			offsetTotal += CARD_OFFSET;
			Vector2 cardOffsetVector = new Vector2((float)CARD_OFFSET, (float)0);
			this.Scroller.content.sizeDelta += cardOffsetVector;
			yield return null;
		}
		// After n cards the content shifts right by n·225/2, so 4 cards shift it by 450.
		this.Scroller.content.transform.localPosition += new Vector3((float)offsetTotal / 2f, (float)0);
		this.CardProxyComp.transform.SetParent(this.Scroller.content.transform, true);
		// The proxies join the content only now, keeping their world positions, so that they
		// scroll with it.
		this._usedCardProxys.ForEach(delegate(CardProxy cardtmp)
		{
			cardtmp.transform.SetParent(this.Scroller.content.transform, true);
		});
		yield break;
	}

	public void CleanUp(PlayerCardView selectedCard)
	{
		for (int i = this._usedCardProxys.Count - 1; i >= 0; i--)
		{
			CardProxy cardProxy = this._usedCardProxys[i];
			this._usedCardProxys.Remove(cardProxy);
			CardProxyManager.Instance.ReturnProxyAndCard(cardProxy);
		}
		this.CardProxyComp.ReturnDockedCardToManager();
		this.CardProxyComp.transform.localPosition = Vector3.zero;
		this.Scroller.content.sizeDelta = this._defaultContentSize;
		this.Scroller.content.transform.localPosition = this._defaultContentPosition;
		this._highlghtedCardProxy = null;
	}

	public void OnValChange(Vector2 delta)
	{
		if (this._usedCardProxys == null || this._usedCardProxys.Count <= 0)
		{
			return;
		}
		// Keeps the previous highlight so the event fires and the cards are rescaled only when the
		// highlight changes.
		CardProxy highlghtedCardProxy = this._highlghtedCardProxy;
		this._highlghtedCardProxy = this.CardProxyComp;
		foreach (CardProxy current in this._usedCardProxys)
		{
			// Compares absolute world x, starting from the main proxy; a card wins only if it is
			// strictly closer, so a tie keeps the earlier card.
			float num = Mathf.Abs(this._highlghtedCardProxy.transform.position.x);
			float num2 = Mathf.Abs(current.transform.position.x);
			if (num2 < num)
			{
				this._highlghtedCardProxy = current;
			}
		}
		if (this._highlghtedCardProxy != highlghtedCardProxy)
		{
			if (this.OnHighlightedCardChange != null)
			{
				this.OnHighlightedCardChange(this._highlghtedCardProxy.GetDockedPlayerCardView());
			}
			this.ScaleCard(this._highlghtedCardProxy);
		}
	}

	/// <summary>
	/// Only one card is enlarged at a time: every scale is reset to 1, then the given card is set
	/// to 1.2 in x and y.
	/// </summary>
	private void ScaleCard(CardProxy cardProxy)
	{
		this.ResetAllCardScales();
		Vector3 localScale = new Vector3(1.2f, 1.2f, 1f);
		cardProxy.transform.localScale = localScale;
	}

	public void ResetAllCardScales()
	{
		Vector3 defaultSize = Vector3.one;
		this._usedCardProxys.ForEach(delegate(CardProxy cProxy)
		{
			cProxy.transform.localScale = defaultSize;
		});
		this.CardProxyComp.transform.localScale = defaultSize;
	}
}
