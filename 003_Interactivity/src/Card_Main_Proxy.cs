using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invisible hit area for a card slot; selecting it reports its ID to the registered callback.
/// </summary>
public class Card_Main_Proxy : MonoBehaviour
{
    public int ID { get; private set; }

    public void Awake()
    {
        // Hide the component that the proxy will fade when scrolling.
		// It'll get cloned into the preview later.
		Image img = GetComponent<Image>();
		Color c = img.color;
		// Only the alpha is zeroed, keeping the tint for the clone into the preview.
		c.a = 0.0f;
        img.color = c;
    }

    private Action<int> OnPlayerCardSelected;

    /// <summary>
    /// Uility button that calls the registered callback with the register ID.
    /// </summary>
    public void OnClick()
    {
        if (OnPlayerCardSelected != null)
        {
            OnPlayerCardSelected(ID);
        }
    }

    /// <summary>
    /// Store the ID of our proxy and attach our callback for our card selection button.
    /// This is used to script our popup view to fade in when selecting the proxy point.
    /// </summary>
    public void Setup(int id, Action<int> onCardSelectCB)
    {
        ID = id;

        // Only the first callback is kept; later Setup calls change the ID but never replace the
        // callback.
        if (OnPlayerCardSelected == null)
        {
            OnPlayerCardSelected += onCardSelectCB;
        }
    }

    public GameObject GetDockedCard()
    {
        // The first child counts as the docked card; no child means none is docked.
        return (transform.childCount > 0) ? transform.GetChild(0).gameObject : null;
    }
}
