/*
 * Base for a UI slot that docks a PlayerCardView and reports clicks on it. Setup registers one
 * selection callback, OnPointerClick invokes it with the docked card while the proxy is enabled,
 * and ClearCallback removes it. Subclasses build the card from PlayerData in the abstract DockCard
 * and give it back to its owner in ReturnDockedCardToManager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dalnevex.soccer;
using ZendaTro;

public abstract class CardProxyBase : MonoBehaviour, ICardProxy, IPointerClickHandler
{
    //places to control the proxy show card
    public enum CardProxyHandleImage
    {
        None,
        Outside
    }

	protected PlayerCardView _card	= null;
	protected Image _image			= null;
    [SerializeField]
    private CardProxyHandleImage handleImageBy;

    protected bool _enabled = true;

	public virtual void Awake ()
	{
		_image = GetComponent<Image>();
        //handle image by other script
        if (handleImageBy == CardProxyHandleImage.None && null != _image)
        {
            // Unregistering takes the image out of the canvas registry at once, since Destroy only
            // completes later in the frame.
            GraphicRegistry.UnregisterGraphicForCanvas(_image.canvas, _image);
            Destroy(_image);
            
            var canvasRenderer = GetComponent<CanvasRenderer>();
            if (canvasRenderer != null)
            {
                Destroy(canvasRenderer);
            }
        }
	}

	private event Action<PlayerCardView> _onPlayerCardSelected = null;

	public void Setup (Action<PlayerCardView> onCardSelectCB)
	{
		// Only one callback may be set; ClearCallback must run before Setup can be used again.
		Debug.Assert( _onPlayerCardSelected == null, "CardProxy already setup!" );
		_onPlayerCardSelected += onCardSelectCB;
	}

	public void ClearCallback()
	{
		_onPlayerCardSelected = null;
	}

	public void OnPointerClick (PointerEventData eventData)
	{
        if (_onPlayerCardSelected!=null && _enabled)
        {
            _onPlayerCardSelected(_card);
        }
	}

	public PlayerCardView DockCard (string id, CardTypes.CardInitParams initParams)
	{
		// Looks up an existing player of the user's team by id; the template overload instead
		// creates a new instance.
		PlayerData p = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).players[id];
		return DockCard(p, initParams);
	}

	public PlayerCardView DockTemplateCard (string templateId, CardTypes.CardInitParams initParams)
	{
		PlayerData p = Manager<GameStateManager>.Instance.tuning.playerdb.CreatePlayerInstance (templateId, null);
		return DockCard(p, initParams);
	}

    public abstract PlayerCardView DockCard(PlayerData p, CardTypes.CardInitParams initParams);

	public void DockCard (PlayerCardView card, CardTypes.CardSize size)
	{
		_card = card;
		// worldPositionStays false keeps the card's local layout, and sibling index 0 draws it
		// behind the proxy's other children.
		_card.transform.SetParent(transform, false);
		_card.transform.SetSiblingIndex(0);
		_card.SetSize(size);
		if ( _image != null )
		{
			_image.enabled = false;
		}
	}

    public void DockCard(PlayerCardView card)
    {
        _card = card;
        _card.transform.SetParent(transform);
        if (_image != null)
        {
            _image.enabled = false;
        }
    }

    public void EnableCard(bool enable)
    {
        // Does nothing without a docked card or when the state is unchanged; _enabled also gates
        // clicks in OnPointerClick.
        if (_card != null && _enabled != enable)
        {
            _enabled = enable;
            _card.SetEnabled(enable);
        }
    }

	public GameObject GetDockedCard ()
	{
		if ( _card == null )
			return null;
		
		return _card.gameObject;
	}

    public PlayerCardView GetDockedPlayerCardView()
    {
        return _card;
    }

	public abstract void ReturnDockedCardToManager ();

	public virtual void ReleaseDockedCard ()
	{	
	}

}
