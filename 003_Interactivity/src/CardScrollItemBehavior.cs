/*
 * A scroll item that hosts a player card through the CardProxy on the same object. It docks a card
 * on the first data it receives, then updates it minimally or fully, and when the item goes
 * inactive it parks it off screen and disables the card view. While EnableTween is set, the scroll
 * position turns and shrinks the item toward either edge. MinimalUpdate records whether the last
 * update was minimal, so ForceUpdatePlayerCardData can finish it later with a full refresh.
 */
using UnityEngine;

public class CardScrollItemBehavior : ScrollItemBehavior
{
    protected bool initialized = false;

    [HideInInspector]
    public bool MinimalUpdate = true;

    public bool EnableTween = true;
    
    /// <summary>
    /// Cards start large; only Size is changed afterwards, through CardSize.
    /// </summary>
    private CardTypes.CardInitParams initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null);

    public CardTypes.CardSize CardSize
    {
        get
        {
            return initParams.Size;
        }
        set
        {
            // Changes only on a new size: the docked view is resized first, then the stored size
            // used for later docking.
            if (value != initParams.Size)
            {
                var cardView = GetComponent<CardProxy>().GetDockedPlayerCardView();
                cardView.SetSize(value);
                initParams.Size = value;
            }
        }
    }

    protected void Initialize()
    {
        // Events are blocked once per component; initialized is never reset.
        if (!initialized)
        {
            var cardProxy = GetComponent<CardProxy>();
            cardProxy.GetDockedPlayerCardView().BlockEvents(true);
            initialized = true;
        }
    }

    public void UpdatePlayerCardData(ZendaTro.PlayerData playerData, bool minimal)
    {
        var cardProxy = GetComponent<CardProxy>();
        var cardView = cardProxy.GetDockedPlayerCardView();

        // No card docked yet: a new one is docked with initParams at the proxy's origin, which
        // counts as a full update.
        if (cardView == null)
        {
            cardProxy.DockCard(playerData, initParams);
            cardProxy.RectTransform().anchoredPosition3D = Vector3.zero;
            MinimalUpdate = false;
        }
        else
        {
            MinimalUpdate = minimal;
            
            if (minimal)
            {
                cardView.MinimalUpdate(playerData);
            }
            else if (cardView.GetPlayerData() != playerData)
            {
                cardView.UpdateView(playerData, null);
            }
            else
            {
                cardView.ForceRefresh();
            }
        }
    }

    public void ForceUpdatePlayerCardData()
    {
        // Does nothing if the last update was already full.
        if(MinimalUpdate)
        {
            var cardProxy = GetComponent<CardProxy>();
            var cardView = cardProxy.GetDockedPlayerCardView();
            if (cardView != null)
            {
                cardView.ForceRefresh();
                MinimalUpdate = false;
            }
        }
    }

    protected override void OnActiveStateChanged()
    {
        if (itemActive)
        {
            Initialize();
        }
        else
        {
            // Inactive items are moved far off screen rather than hidden.
            gameObject.RectTransform().anchoredPosition = new Vector3(0f, 100000f);
            var cardView = GetComponent<CardProxy>().GetDockedPlayerCardView();
            if (cardView != null)
            {
                cardView.DisableView();
            }
        }
    }

    float GetModifiedAlpha(float positionAlpha)
    {
        // Maps each half of the 0 to 1 range onto 0 to 1: 0.25 gives 0.5, 0.75 gives 0.5, and 0.5
        // gives 0.
        return (positionAlpha >= 0.5f ? positionAlpha - 0.5f : positionAlpha) * 2f;
    }

    public override void OnPositionChanged(float positionAlpha)
    {
        if (EnableTween)
        {
            float actualAlpha = GetModifiedAlpha(positionAlpha);

            float YRotation = 0;
            float Scale = 0;

            // At 0.5 the item faces front at full scale; toward 0 it turns to -60 degrees and
            // toward 1 to 60, shrinking to half. Example: 0.75 gives actualAlpha 0.5, so 30
            // degrees and scale 0.75.
            if (positionAlpha >= 0.5f)
            {
                YRotation = Mathf.Lerp(0, 60, actualAlpha);
                Scale = Mathf.Lerp(1, 0.5f, actualAlpha);
            }
            else
            {
                YRotation = Mathf.Lerp(-60, 0, actualAlpha);
                Scale = Mathf.Lerp(0.5f, 1, actualAlpha);
            }

            transform.localRotation = Quaternion.Euler(0, YRotation, 0);
            transform.localScale = new Vector3(Scale, Scale, 1);
        }
    }
}
