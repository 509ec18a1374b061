/// <summary>
/// Proxy for cards that are instantiated within prefabs instead of recycled from the CardManager
/// </summary>
public class CardProxyPermanent : CardProxyBase
{
    public CardProxyPermanent() { }

    #region PUBLIC METHODS

    /// <summary>
    /// The card comes from this prefab's own children instead of the pool, so a child
    /// PlayerCardView is required.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _card = GetComponentInChildren<PlayerCardView>();
    }

    public override PlayerCardView DockCard(ZendaTro.PlayerData p, CardTypes.CardInitParams initParams)
    {
        _card.UpdateView(p, initParams);
        return _card;
    }

    public override void ReturnDockedCardToManager()
    {
        // Only disables the view; the card stays owned by this prefab and is never recycled.
        _card.DisableView();
    }

    #endregion
}
