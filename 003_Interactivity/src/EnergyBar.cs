using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;

public class EnergyBar : MonoBehaviour
{
    public Gradient EnergyGradient;
    public Color ConsumedColor;
    public Color OverchargeColor;
    [Range(0, 1)]
    public float FlashWarningPercent;
    public int PipWidth = 10;

    [SerializeField]
    private GameObject EnergyPipPrefab;
    [SerializeField]
    private TextMeshProUGUI EnergyTextGui;
    [SerializeField]
    private GameObject FlashEffect;
    [SerializeField]
    private GameObject FullRechargeEffect;
    [SerializeField]
    private GameObject PipRechargeEffect;
    [SerializeField]
    private GameObject ExtensionEffect;
    [SerializeField]
    private GameObject PipContainer;

    private GameObject[] EnergyPips;
    public ZendaTro.EnergyType ActiveEnergy;
    private int LastEnergyLevel;
    public bool useTestValue;
    public int testEnergy;

    int presentationDepletionModifier;

    // Cache these to prevent issues when we open this before we have a user
    private int cachedCurrentEnergyLevel;
    private int cachedLastEnergyLevel;
    private int LastMaxEnergy;

    private void Awake()
    {
        EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
    }


    void OnDestroy()
    {
        EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
    }


    private void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
    {
        // Polls once a second from the first screen load. Each later ScreenLoadComplete restarts
        // the repeating invoke.
        CancelInvoke("UpdateEnergyPips");
        InvokeRepeating("UpdateEnergyPips", 0.0f, 1.0f); // Might not need so often...
        CoroutineManager.StartCoroutine(TryResetCachedEnergyLevels());
    }
    
    void RebuildEnergyPips(int numPips)
    {
        // Update sizes
        RectTransform rectTransform = transform as RectTransform;
        // 75 units are added for the frame and text, and the width is capped at 250. For example,
        // 10 pips at 10 give 175, while 20 pips give 275, which is capped to 250.
        float meterWidth = numPips * PipWidth + 75;
        meterWidth = (meterWidth < 250.0f) ? meterWidth : 250.0f;
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, meterWidth);

        // Rebuild buttons
        if (EnergyPips != null)
        {
            foreach (var energyPipObject in EnergyPips)
            {
                Destroy(energyPipObject);
            }
        }

        EnergyPips = new GameObject[numPips];

        for (var i = 0; i < numPips; i++)
        {
            var go = Instantiate(EnergyPipPrefab) as GameObject;
            go.transform.SetParent(PipContainer.transform, false);

            EnergyPips[i] = go;
        }
    }

    public static ZendaTro.CurrentEnergyData GetCurrentEnergyData(ZendaTro.EnergyType type)
    {
        var gsManager = Manager<GameStateManager>.Instance;
        var energyData = gsManager.GetGameStateProxy(ZendaTro.TeamType.User).user.GetEnergyByType(type);
        var curEnergyData = energyData.GetCurrentEnergyData(gsManager.tuning);
        return curEnergyData;
    }

    public void UpdateEnergyPips()
    {
        if (!GetIsValidUserState())
            return;

        // Can we check events every second?
        int numPips = (EnergyPips != null) ? EnergyPips.Length : 0;

        ZendaTro.CurrentEnergyData curEnergyData = GetCurrentEnergyData(ActiveEnergy);
        int curEnergyLevel = curEnergyData.energyLevel;
        int maxEnergyLevel = curEnergyData.maxEnergyLevel;

        if (LastMaxEnergy == 0)
            LastMaxEnergy = maxEnergyLevel;

        if (useTestValue)
        {
            curEnergyLevel = testEnergy;
        }

        // We'll ignore changes in LastMax and Max energy, UI will handle the effects.
        if (UpdateCachedEnergyLevels(curEnergyData))
        {
            // New data from server means our depletion amount is already accounted in energy level.
            presentationDepletionModifier = 0;
        }

        // Decrement portion of energy identical to UI_Profile_Popup
        curEnergyLevel -= presentationDepletionModifier;
        // Pips cover the larger of the maximum and the current level, so overcharged energy gets
        // extra pips.
        int numDesiredPips = maxEnergyLevel >= curEnergyLevel ? maxEnergyLevel : curEnergyLevel;
        if (numPips != numDesiredPips)
        {
            RebuildEnergyPips(numDesiredPips);
        }

        int count = 1;

        foreach (GameObject pip in EnergyPips)
        {
            // Pips past the maximum show only the overcharge color.
            if (count > maxEnergyLevel)
            {
                pip.GetComponent<Image>().color = OverchargeColor;
            }
            else if (count > curEnergyLevel)
            {
                // Was this pip on?
                if (count <= LastEnergyLevel)
                {
                    // Trigger depletion animation.
                    pip.animation.Play("UI_EnergyPip_Deplete");
                    StartCoroutine(SetPipDepletedDelay(pip));
                }
                else
                {
                    pip.GetComponent<Image>().color = ConsumedColor;
                }
            }
            else
            {
                // All filled pips share one color, based on the fill ratio. For example, 3 of 5
                // gives 0.6. A maximum of 0 divides by zero here.
                pip.GetComponent<Image>().color = EnergyGradient.Evaluate((float)curEnergyLevel / (float)maxEnergyLevel);
                // so we need to check if a pip has been recharged or if we have exceeded due to overcharge upgrade
                if (count > LastEnergyLevel)
                {
                    pip.animation.Play();
                    if (!ScreenManager.Instance.IsLoadingInProgress && ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().GetSceneActiveState())
                    {
                        AudioController.PlayScheduled("EnergyIncrement", AudioSettings.dspTime, Vector3.zero, null, 1.0f, 0.0f);
                    }
                }
            }
            count++;
        }

        //SETTING THE CURRENT ENERGY LEVEL
        if (LastEnergyLevel != curEnergyLevel)
        {
            LastEnergyLevel = curEnergyLevel;
        }

        // activeInHierarchy is checked because the effect plays an animation. LastMaxEnergy stays
        // unchanged while the bar is inactive, so the effect plays later.
        if (LastMaxEnergy != maxEnergyLevel && gameObject.activeInHierarchy)
        {
            // The index is the old maximum minus 1, which is the last pip of the previous bar.
            DoBarExtentsionEffect(LastMaxEnergy - 1);
            LastMaxEnergy = maxEnergyLevel;
        }

        // With a 0.25 warning threshold, 2 of 10 (0.2) flashes.
        if (((float)curEnergyLevel / (float)maxEnergyLevel) <= FlashWarningPercent && FlashEffect != null && FlashEffect.animation != null)
        {
            FlashEffect.animation.Play();
        }

        string energyText = string.Empty;

        var timeUntilFullRecharge = curEnergyData.timeUntilFullRecharge;
        if ( timeUntilFullRecharge.Ticks > 0 )
        {
            // is our next recharge on the hour?
            if ( curEnergyData.timeUntilNextRecharge.Hours == 0 )
            {
                // The timer always shows the time to the next pip, not to full recharge. Full
                // recharge time only decides whether any timer is shown.
                energyText = string.Format( "{0:D2}:{1:D2}", curEnergyData.timeUntilNextRecharge.Minutes, curEnergyData.timeUntilNextRecharge.Seconds );
            }
            else
            {
                energyText = string.Format( "{0:D2}:{1:D2}:{2:D2}", curEnergyData.timeUntilNextRecharge.Hours, curEnergyData.timeUntilNextRecharge.Minutes, curEnergyData.timeUntilNextRecharge.Seconds );
            }
        }
        
        EnergyTextGui.text = energyText;
    }

    IEnumerator SetPipDepletedDelay(GameObject pip)
    {
        // Wait for the animation to end so we can clear size modifications
        while (pip != null && pip.animation.isPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (pip != null)
        {
            pip.transform.localScale = new Vector3(1, 1, 1);
            pip.GetComponent<Image>().color = ConsumedColor;
        }
    }

    public void DoBarExtentsionEffect(int lastIdx)
    {
        // Based the spawn of the extension effect on the last pip
        var lastPip = EnergyPips[lastIdx];

        var pos = (Vector3)lastPip.RectTransform().anchoredPosition;
        // further out by pip half width and pipContainer x margin
        pos.x += 25+lastPip.RectTransform().rect.width/2f;
        ExtensionEffect.RectTransform().offsetMin = new Vector2(pos.x, ExtensionEffect.RectTransform().offsetMin.y);
        ExtensionEffect.animation.Play();
    }

    public void DoFullRechargeEffect()
    {
        FullRechargeEffect.animation.Play();
    }

    public void DoDepleteEffect(int amount)
    {
        if (EnergyPips == null)
            return;
        // for now, we just set all on EnergyBar
        presentationDepletionModifier = amount;
        UpdateEnergyPips();
    }

    public void DoPipRechargeEffect()
    {
        // We don't worry about the overcharge amount?
        if (EnergyPips == null)
            return;

        foreach (GameObject pip in EnergyPips)
        {
            // we can check the current color
            if (pip.GetComponent<Image>().color == ConsumedColor)
            {
                var pos = pip.transform.position;
                PipRechargeEffect.transform.position = pos;
                PipRechargeEffect.animation.Play();
                AudioController.PlayScheduled("EnergyIncrement", AudioSettings.dspTime, Vector3.zero, null, 1.0f, 0.0f);
                break;
            }
        }
    }

    public void OnEnterScene()
    {
        // This will set us to depleted values if we are not currently in the reward scene
        presentationDepletionModifier = 0;
        ResetCachedEnergyLevels();
        PipRechargeEffect.GetComponent<CanvasGroup>().alpha = 0;
        ExtensionEffect.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// Essentially just attempts to verify that the user proxy is not null. Will be better for coroutine spamming.
    /// </summary>
    /// <returns></returns>
    bool GetIsValidUserState()
    {
        GameStateManager gsMgr = GameStateManager.Instance;

        return ((gsMgr != null && GameStateManager.Initialized) && gsMgr.GetGameStateProxy(ZendaTro.TeamType.User).user != null);
    }

    /// <summary>
    /// Spam check to see when we are initialized so we can cache the energy levels without getting nulls
    /// </summary>
    /// <returns></returns>
    IEnumerator TryResetCachedEnergyLevels()
    {
        while (!GetIsValidUserState())
        {
            yield return null;
        }

        ResetCachedEnergyLevels();
    }

    void ResetCachedEnergyLevels()
    {
        ZendaTro.CurrentEnergyData curEnergyData = GetCurrentEnergyData(ActiveEnergy);
        cachedCurrentEnergyLevel = curEnergyData.energyLevel;
        cachedLastEnergyLevel = curEnergyData.energyLevel;
    }

    /// <summary>
    /// Called Every update that checks for energy levels. 
    /// </summary>
    bool UpdateCachedEnergyLevels(ZendaTro.CurrentEnergyData curEnergyData)
    {
        // cache check before resetting, swallow on first frame
        cachedLastEnergyLevel = cachedCurrentEnergyLevel;
        cachedCurrentEnergyLevel = curEnergyData.energyLevel;
        return (cachedLastEnergyLevel != cachedCurrentEnergyLevel);
    }
}
