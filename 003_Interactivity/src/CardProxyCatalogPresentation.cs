using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CardProxyCatalogPresentation : CardProxy, IPointerClickHandler
{
    [SerializeField] private AnimationCurve ToCenterScreenCurve;
    [SerializeField] private BackButtonListener backButtonListener;

    /// <summary>
    /// Shared init params reused for every presentation; StartPresentation resets and refills them
    /// before each dock.
    /// </summary>
    CardTypes.CardInitParams initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large,
                                     CardTypes.CardSize.Large, false, null, null);

    private PlayerCardView selectedCard;
    private PlayerCardView presentationCard;
    private Vector3 originalPosition;
    private Vector3 originalScale;

    private Transform defaultParent;

    private bool isCentered;

    public CardProxyCatalogPresentation() { }

    #region PUBLIC MEMBERS

    public override void Awake()
    {
        base.Awake();
        defaultParent = transform.parent;
        // The back button behaves like a click, and returning true reports it as handled.
        backButtonListener.OnPressCallback = () =>
        {
            OnPointerClick(null);
            return true;
        };
    }

    public void StartPresentation(PlayerCardView selectedCard)
    {
        // Global input stays off until the card reaches the centre, so no second presentation can
        // start mid-tween.
        ScreenManager.Instance.ToggleGlobalInput(false);
        isCentered = false;
        this.selectedCard = selectedCard;
        // The catalog card is hidden while the proxy stands in for it and is shown again at the
        // end of the return.
        this.selectedCard.gameObject.SetActive(false);
        string playerTemplateId = selectedCard.GetTemplateID();
        EventManager.Raise(new dalnevex.soccer.ClearNewCardEvent { TemplateId = playerTemplateId }, null);

        RectTransform rectTransform = this.RectTransform();
        RectTransform parentTransform = transform.parent.RectTransform();
        Vector2 localPoint;
        // Converts the selected card's world position to the parent's local space so the proxy
        // starts exactly over it.
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(ScreenManager.Instance.UICamera,
                                                                                selectedCard.transform.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentTransform, screenPoint,
                                                                                ScreenManager.Instance.UICamera, out localPoint);
        rectTransform.localPosition = localPoint;

        initParams.Reset();
        initParams.Size = CardTypes.CardSize.Large;
        initParams.UseCountryTexture = true;
        PlayerCardView card = DockTemplateCard(playerTemplateId, initParams);
        // Matches the selected card's scale so the swap is not visible.
        card.RectTransform().localScale = selectedCard.RectTransform().localScale;

        gameObject.SetActive(true);
        StartCoroutine(CenterCardPresentation());
        backButtonListener.Register();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isCentered)
        {
            backButtonListener.Unregister();
            StartCoroutine(ReturnCardPresentation());
        }
    }
    #endregion

    #region PRIVATE MEMBERS

    IEnumerator CenterCardPresentation()
    {
        animation.Play("CatalogCardSelected");

        // wait until non-visual animation that scales/rotates* the proxy card is complete so we don't fight the animation
        // (*) the rotation is an animation artifact and will be rectified when the propAnimator is done...
        while (animation.IsPlaying("CatalogCardSelected"))
        {
            yield return null;
        }

        // show the transition overlay to detect clicks
        ScreenManager.Instance.GetScreen<UIOverlay_TransitionHelper>().ShowOverlay(OnTransitionHelperOverlayClick);

        // reparent this gameObject to the transition helper canvas
        // to ensure proper z priority when we move the card to the center
        ScreenManager.Instance.ReparentGameObjectToTransitionHelperCanvas(gameObject, false);

        // store the initial position and scale for restoration when we shrink the card back to its original size
        RectTransform rectTransform = this.RectTransform();
        originalPosition = rectTransform.anchoredPosition3D;
        originalScale = transform.localScale;

        // calculate end position and scale
        Vector3 endPosition = Vector3.zero;
        // The card ends at four times its size, at the centre of the transition canvas.
        Vector3 endScale = new Vector3(4f, 4f, 1f);

        // tween the position and scale
        yield return StartCoroutine(TweenPositionAndScale(endPosition, endScale, 0.8f));

        // play the card idle
        animation.Play("CatalogCardIdle");
        ScreenManager.Instance.ToggleGlobalInput(true);
        isCentered = true;
    }

    IEnumerator ReturnCardPresentation()
    {
        animation.Stop("CatalogCardIdle");
        // Clears rotation left by the idle animation before shrinking back.
        transform.localRotation = Quaternion.identity;

        // tween the position and scale
        yield return StartCoroutine(TweenPositionAndScale(originalPosition, originalScale, 0.8f));

        selectedCard.gameObject.SetActive(true);
        selectedCard.UpdateView();
        ScreenManager.Instance.GetScreen<UIOverlay_TransitionHelper>().HideOverlay();
        // The proxy is returned to its original parent only after the card goes back to the pool
        // and the proxy is hidden.
        ReturnDockedCardToManager();
        gameObject.SetActive(false);
        transform.SetParent(defaultParent, false);
    }

    /// <summary>
    /// Uses real time, so the tween runs at the same pace even when Time.timeScale is changed. t
    /// can go past 1 on the last frame; the curve is evaluated there once before the loop ends.
    /// </summary>
    IEnumerator TweenPositionAndScale(Vector3 endPosition, Vector3 endScale, float duration)
    {
        RectTransform rectTransform = this.RectTransform();
        Vector3 startPosition = rectTransform.anchoredPosition3D;
        Vector3 startScale = transform.localScale;

        float t = 0;
        float elapsedTime;
        float startTime = Time.realtimeSinceStartup;

        while (t < 1)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;
            t = elapsedTime / duration;

            // interpolate between two values (method chosen based on the Vector3 value type)
            Vector3 position = Vector3.Lerp(startPosition, endPosition, ToCenterScreenCurve.Evaluate(t));
            rectTransform.anchoredPosition3D = position;

            // interpolate between two values (method chosen based on the Vector3 value type)
            Vector3 scale = Vector3.Lerp(startScale, endScale, ToCenterScreenCurve.Evaluate(t));
            transform.localScale = scale;

            yield return null;
        }
    }

    void OnTransitionHelperOverlayClick()
    {
        // Ignores clicks until centring is complete, so a return cannot start during the move in.
        if (isCentered)
        {
            backButtonListener.Unregister();
            StartCoroutine(ReturnCardPresentation());
        }
    }

    #endregion
}
