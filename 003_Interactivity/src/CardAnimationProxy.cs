using UnityEngine;

public class CardAnimationProxy : MonoBehaviour
{
    /// <summary>
    /// Reparents the card view under this proxy and plays the named clip; the proxy first takes the
    /// X of the card's current parent so the animation starts where the card was.
    /// </summary>
    public void Setup(PlayerCardView cardView, string animationName)
    {
        // Set the inital X position from the card view parent
        RectTransform proxyParent = cardView.transform.parent.RectTransform();   
        SetXPosition(proxyParent.anchoredPosition3D.x);
        
        // Make the card view a child of this transform, play animation
        RectTransform card = cardView.RectTransform();
        // worldPositionStays is false, so the card keeps its local layout values and the zeroed
        // position below centres it on the proxy.
        card.SetParent(transform, false);
        card.anchoredPosition3D = Vector3.zero;
        
        animation.Play(animationName);
    }
    
    public void SetXPosition(float x)
    {
        RectTransform rect = this.RectTransform();
        Vector3 pos = rect.anchoredPosition3D;
        pos.x = x;
        rect.anchoredPosition3D = pos;
    }
}
