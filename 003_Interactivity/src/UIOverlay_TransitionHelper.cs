/*
 * Shows an image overlay whose clicks call an optional callback; hiding the overlay clears that
 * callback and deactivates the image.
 */
using System;
using dortelor.tech.ui;
using UnityEngine;

public class UIOverlay_TransitionHelper : UIOverlay 
{
    [SerializeField]
    private GameObject imageOverlay = null;
    [SerializeField]
    private GenericPointerClickHandler OverlayClickHandler = null;

    public void ShowOverlay (System.Action OnOverlayClick = null) 
    {
        OverlayClickHandler.SetOnClickHandler(OnOverlayClick);
        imageOverlay.SetActive(true);
    }

    public void HideOverlay () 
    {
        OverlayClickHandler.SetOnClickHandler(null);
        imageOverlay.SetActive(false);
    }

}
