/*
 * Catalog slot that either docks a real player card or, for an uncollected one, shows a
 * placeholder. The placeholder is a rank-coloured backing plus a rank background sprite, and
 * docking a card always hides it first.
 */
using UnityEngine;
using dalnevex.soccer;
using ZendaTro;

public class CardProxyCatalogCountry : CardProxy
{
    [SerializeField] private CustomImage IMG_Backing;
    [SerializeField] private CustomImage IMG_Background;

    public void HideCard()
    {
        ToggleDummyCard(false);
    }

    public override PlayerCardView DockCard(ZendaTro.PlayerData pData, CardTypes.CardInitParams initParams)
    {
        ToggleDummyCard(false);
        return base.DockCard(pData, initParams);
    }

    public void ShowNonCollectedCard(ItemRank rank)
    {
        ColorData colors = new ColorData();
        // The backing colour and the background sprite name both come from the per-rank card
        // colour tuning. The sprite is read from the MainGui atlas.
        colors.setFromArray(Manager<GameStateManager>.Instance.tuning.clientdisplay.Cards.Colors[rank].CardCatalogBacking);
        Color32 color32 = (Color32)colors.ToUnityColor();
        IMG_Backing.color = color32;

        string name = Manager<GameStateManager>.Instance.tuning.clientdisplay.Cards.Colors[rank].BackgroundName;
        Sprite backgroundSprite = SpriteAtlasResolver.GetSprite("MainGui", name);
        IMG_Background.sprite = backgroundSprite;
        ToggleDummyCard(true);
    }

    public bool GetIsCardCollected()
    {
        // A card counts as collected only while one is docked here.
        return GetDockedCard() != null;
    }

    private void ToggleDummyCard(bool isEnabled)
    {
        IMG_Backing.enabled = isEnabled;
        IMG_Background.enabled = isEnabled;
    }
}
