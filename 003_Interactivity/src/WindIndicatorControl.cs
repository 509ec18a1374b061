/*
 * Drives a wind indicator UI. InitPropeller sets up the arrows, the strength text, the propeller
 * spin and the wind particle objects from a signed strength. Update spins the propeller in
 * unscaled time, and DisplayWind plays the in or out animation. Showing activates the objects
 * before the in animation plays. Hiding plays the out animation first, and Update deactivates once
 * that animation stops and the active state differs from the requested one. The effects object
 * stored by InitPropeller is switched on and off with this object.
 */
using UnityEngine;
using TMPro;

public class WindIndicatorControl : MonoBehaviour
{
    [SerializeField]
    private GameObject Propeller;
    [SerializeField]
    private GameObject RightArrow;
    [SerializeField]
    private GameObject LeftArrow;
    [SerializeField]
    private TextMeshProUGUI WindText;

    private GameObject WindEffects;

    private bool propRot = false;
    private float propSpeed = 0;
    // The rotation where the propeller looks like there is no wind
    private float neutralPropRot = 1080;
    // Keep track of the current rotation
    private float curRot = 0;

    private bool wantToDisplay;

    void Start()
    {
    }

    /// <summary>
    /// The sign of windStrength picks the direction: positive is right, negative is left. Zero
    /// leaves the effects object untouched and the propeller still. For example, -3 shows the left
    /// arrow and left effect, sets the text to "3" and a spin speed of 75 degrees per second.
    /// </summary>
    public void InitPropeller(int windStrength, GameObject windEffects)
    {
        WindEffects = windEffects;

        propRot = false;

        if (windStrength != 0)
        {
            windEffects.SetActive(true);
            GameObject right = windEffects.transform.FindChildOnlyByName("fx_wind_right").gameObject;
            GameObject left = windEffects.transform.FindChildOnlyByName("fx_wind_left").gameObject;

            if (windStrength > 0)
            {
                right.SetActive(true);
                left.SetActive(false);
            }
            else if (windStrength < 0)
            {
                right.SetActive(false);
                left.SetActive(true);
            }

            propRot = true;
        }

        int strength = Mathf.Abs(windStrength);
        WindText.text = strength.ToString();
        propSpeed = strength * 25;

        curRot = neutralPropRot;

        if (windStrength > 0)
        {
            RightArrow.SetActive(true);
            LeftArrow.SetActive(false);
        }
        else if (windStrength < 0)
        {
            RightArrow.SetActive(false);
            LeftArrow.SetActive(true);
        }
        else
        {
            RightArrow.SetActive(false);
            LeftArrow.SetActive(false);
        }
    }

    void Update()
    {
        // update prop here
        if (propRot)
        {
            // Unscaled time keeps the propeller turning when the game is slowed or paused.
            curRot += propSpeed * Time.unscaledDeltaTime;
            Propeller.RectTransform().rotation = Quaternion.Euler(0, 0, curRot);
        }

        // since we use animations to display this view, we need to wait until it is completed to deactivate it
        if (gameObject.activeSelf != wantToDisplay && !animation.isPlaying)
        {
            // Only reached while active with wantToDisplay false, since an inactive object gets no
            // Update.
            ActivateWind(false);
        }
    }

    public void DisplayWind(bool display)
    {
        if (gameObject.activeSelf != display)
        {
            wantToDisplay = display;

            if (display)
            {
                ActivateWind(display);
                animation.Play("windindicator_in");
            }
            else
            {
                animation.Play("windindicator_out");
            }
        }
    }

    private void ActivateWind(bool display)
    {
        gameObject.SetActive(display);
        if (WindEffects != null)
        {
            WindEffects.SetActive(display);
        }
    }
}
