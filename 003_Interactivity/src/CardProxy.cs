using UnityEngine;

public class CardProxy : CardProxyBase, ICardProxy
{
    public CardProxy() { }
    
    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Spawns a pooled card from CardManager and docks it at the requested size; the proxy holds it
    /// until returned or released.
    /// </summary>
    public override PlayerCardView DockCard(ZendaTro.PlayerData pData, CardTypes.CardInitParams initParams)
    {
        Debug.Assert(initParams != null, "No Init Params passed to CardProxy::DockCard!");

        _card = CardManager.Instance.SpawnCard(pData, initParams);
        DockCard(_card, initParams.Size);

        return _card;
    }

    public void RefreshCardView()
    {
        if (_card != null)
        {
            _card.UpdateView();
        }        
    }

    public override void ReturnDockedCardToManager()
    {
        if (_card != null)
        {
            CardManager.Instance.ReturnCard(_card);
            // Cards keep their matchflow backing when pooled, so the default backing is restored
            // here.
            EnableCard(true); // pool retains cards with matchflow backing - need to reset to default backing
            _card.transform.localScale = Vector3.one; // zero-out any scaling changes (used in CardProxyScouting when opening/closing card details)
            _card.RectTransform().anchoredPosition3D = Vector3.zero; // zero-out any pos changes (used in CardProxyScouting when opening/closing card details)
            _card = null;
        }

        if (_image != null)
        {
            _image.enabled = true;
        }
    }

    /// <summary>
    /// Forgets the card without returning it to the pool, so whoever took it must return it.
    /// </summary>
    public override void ReleaseDockedCard()
    {
        _card = null;
    }
}
