/*
 * Shows one energy type of the user as a slider, a "current/max" text and a countdown to the next
 * recharge. Each screen load restarts two coroutines: a loop that polls the energy every frame
 * once the user state is available, and a one-shot pass that snaps the cached levels to the
 * current energy. When the shown level changes, the slider eases to the new fraction with a flash,
 * and a full bar plays the recharge animation. DoDepleteEffect makes the bar show a drop before
 * the stored energy changes.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UI = UnityEngine.UI;

public class EnergyBarPercentage : MonoBehaviour
{
    public ZendaTro.EnergyType ActiveEnergy;
    public bool useTestValue;
    /// <summary>
    /// When useTestValue is set, x and y are truncated to ints for level and maximum, and z and w
    /// are seconds for the two times passed to the constructor.
    /// </summary>
    public Vector4 testValues;

    [SerializeField] private UI.Slider slider;
    [SerializeField] private TextMeshProUGUI energyText;
    [SerializeField] public TextMeshProUGUI timeRemainingText;
    [SerializeField] private Animation energyFlash;
    [SerializeField] private Animation fullRecharge;

    /// <summary>
    /// Zero or negative; it is added to the real level only for display.
    /// </summary>
    private int displayDepletion;
    private int previousEnergy;
    private int previousDisplayEnergy;
    private int maxEnergy;
    /// <summary>
    /// The handles are kept because CoroutineManager runs these coroutines, not this component, so
    /// they must be stopped here explicitly.
    /// </summary>
    private Coroutine UpdateEnergyCoroutine;
    private Coroutine TryResetCachedEnergyLevelsCoroutine;

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so the listener stays active while the
        // object is disabled.
        EventManager.AddListener <ScreenLoadComplete>(OnScreenLoadComplete);
    }

    void OnDestroy()
    {
        if (UpdateEnergyCoroutine != null)
        {
            dalnevex.soccer.CoroutineManager.StopCoroutine(UpdateEnergyCoroutine);
        }
        if (TryResetCachedEnergyLevelsCoroutine != null)
        {
            dalnevex.soccer.CoroutineManager.StopCoroutine(TryResetCachedEnergyLevelsCoroutine);
        }
        EventManager.RemoveListener <ScreenLoadComplete>(OnScreenLoadComplete);
    }
    
    public void BeginUpdate()
    {
        // Restarts only the polling loop; the reset coroutine is left alone.
        if (UpdateEnergyCoroutine != null)
        {
            dalnevex.soccer.CoroutineManager.StopCoroutine(UpdateEnergyCoroutine);
        }
        UpdateEnergyCoroutine = dalnevex.soccer.CoroutineManager.StartCoroutine(UpdateEnergy());
    }
    
    /// <summary>
    /// Both coroutines start on every screen load. A coroutine started earlier is stopped first,
    /// so only one of each runs and OnDestroy can stop it.
    /// </summary>
    void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
    {
        // ClampForever holds the recharge animation on its last frame after it plays.
        fullRecharge.wrapMode = WrapMode.ClampForever;
        fullRecharge.Stop();
        energyFlash.Stop();

        if (UpdateEnergyCoroutine != null)
        {
            dalnevex.soccer.CoroutineManager.StopCoroutine(UpdateEnergyCoroutine);
        }
        if (TryResetCachedEnergyLevelsCoroutine != null)
        {
            dalnevex.soccer.CoroutineManager.StopCoroutine(TryResetCachedEnergyLevelsCoroutine);
        }
        UpdateEnergyCoroutine = dalnevex.soccer.CoroutineManager.StartCoroutine(UpdateEnergy());
        TryResetCachedEnergyLevelsCoroutine = dalnevex.soccer.CoroutineManager.StartCoroutine(TryResetCachedEnergyLevels());
    }

    void OnDisabled()
    {
        // Hides the flash by zeroing its canvas group alpha.
        CanvasGroup canvas = energyFlash.GetComponent<CanvasGroup>();
        canvas.alpha = 0f;
    }

    bool GetIsValidUserState()
    {
        var gameStateManager = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;

        return gameStateManager != null && 
               dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Initialized &&
               gameStateManager.GetGameStateProxy(ZendaTro.TeamType.User).user != null;
    }

    IEnumerator UpdateEnergy()
    {
        while (true)
        {
            // Rechecked on every pass, so polling pauses whenever the user state becomes
            // unavailable.
            while (!GetIsValidUserState())
            {
                yield return new WaitForEndOfFrame();
            }

            ZendaTro.CurrentEnergyData curEnergyData = GetCurrentEnergyData(ActiveEnergy);

            maxEnergy = curEnergyData.maxEnergyLevel;
            int newEnergy = curEnergyData.energyLevel;

            // A real change clears any pending depletion. Example: level 5 after
            // DoDepleteEffect(2) shows 3; once the level becomes 3, the offset resets and 3 is
            // shown.
            if (newEnergy != previousEnergy)
            {
                displayDepletion = 0;
            }

            var displayEnergy = newEnergy + displayDepletion;

            // A depletion larger than the level falls back to showing the real level.
            if (displayEnergy < 0)
            {
                displayDepletion = 0;
                displayEnergy = newEnergy;
            }

            // This compares against the last shown level, so the slider animation runs only when
            // the shown value changes.
            if (previousDisplayEnergy != displayEnergy)
            {
                // The loop waits for the half-second slider animation before updating the text.
                yield return dalnevex.soccer.CoroutineManager.StartCoroutine(SetSliderValue((float)displayEnergy / maxEnergy));

                if (displayEnergy >= maxEnergy)
                {
                    fullRecharge.Play();
                }

                SetEnergyText(displayEnergy, maxEnergy);
            }

            previousEnergy = newEnergy;
            previousDisplayEnergy = displayEnergy;
            // The countdown text is refreshed on every pass, even when the level is unchanged.
            SetTimeRemainingText(curEnergyData);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator SetSliderValue(float percentage)
    {
        AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        CanvasGroup canvas = energyFlash.GetComponent<CanvasGroup>();

        // The fade-in is not awaited, so it runs alongside the slider easing.
        dalnevex.soccer.CoroutineManager.StartCoroutine(SetAlphaToCanvasGroup(canvas, 1f, 0.25f));

        if (energyFlash != null)
        {
            energyFlash.Play();
        }

        float start = slider.value;
        float length = 0.5f;
        float currentTime = length;

        while (currentTime > 0)
        {
            // Progress is 1 minus the remaining fraction, so the first frame starts at the old
            // value. Example: 0.25 s into 0.5 s gives 0.5 on the symmetric curve, so halfway.
            slider.value = Mathf.Lerp(start, percentage, curve.Evaluate(1f - currentTime / length));
            yield return new WaitForEndOfFrame();
            currentTime -= Time.deltaTime;
        }

        // Snaps to the exact target, since the last eased step can stop short of it.
        slider.value = percentage;

        if (energyFlash != null)
        {
            energyFlash.Stop();
        }

        dalnevex.soccer.CoroutineManager.StartCoroutine(SetAlphaToCanvasGroup(canvas, 0f, 0.25f));
    }

    IEnumerator SetAlphaToCanvasGroup(CanvasGroup canvas, float alphaTo, float length)
    {
        float currentTime = length;

        // A missing canvas group ends the fade at once.
        if (canvas == null)
        {
            yield break;
        }

        float startAlpha = canvas.alpha;
        AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        while (currentTime > 0)
        {
            canvas.alpha = Mathf.Lerp(startAlpha, alphaTo, curve.Evaluate(1f - (currentTime / length)));
            currentTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        canvas.alpha = alphaTo;
    }

    void SetTimeRemainingText(ZendaTro.CurrentEnergyData energyData)
    {
        if (timeRemainingText == null)
        {
            return;
        }

        string text = string.Empty;

        // The text stays empty once the full recharge time reaches zero. Otherwise it reads
        // "1:05:09" when hours remain, "12:05" from ten minutes up, and "7:05" below that.
        if (energyData.timeUntilFullRecharge.Ticks > 0)
        {
            if (energyData.timeUntilNextRecharge.Hours > 0)
            {
                text = string.Format("{0:D1}:{1:D2}:{2:D2}", energyData.timeUntilNextRecharge.Hours, energyData.timeUntilNextRecharge.Minutes, energyData.timeUntilNextRecharge.Seconds);
            }
            else if (energyData.timeUntilNextRecharge.Minutes >= 10)
            {
                text = string.Format("{0:D2}:{1:D2}", energyData.timeUntilNextRecharge.Minutes, energyData.timeUntilNextRecharge.Seconds);
            }
            else
            {
                text = string.Format("{0:D1}:{1:D2}", energyData.timeUntilNextRecharge.Minutes, energyData.timeUntilNextRecharge.Seconds);
            }
        }

        timeRemainingText.text = text;
    }

    void SetEnergyText(int energy, int maxEnergy)
    {
        energyText.text = string.Format("{0}/{1}", energy, maxEnergy);
    }

    IEnumerator TryResetCachedEnergyLevels()
    {
        while (!GetIsValidUserState())
        {
            // Polls once per frame until the user state is valid.
            yield return null;
        }

        ResetCachedEnergyLevels();
        yield break;
    }

    void ResetCachedEnergyLevels()
    {
        ZendaTro.CurrentEnergyData curEnergyData = GetCurrentEnergyData(ActiveEnergy);
        previousEnergy = curEnergyData.energyLevel;
        // Matching both cached values stops the polling loop from animating the first reading.
        previousDisplayEnergy = previousEnergy;
        maxEnergy = curEnergyData.maxEnergyLevel;
        // Set directly without easing, so the bar shows the current level at once.
        slider.value = ((float)previousEnergy) / maxEnergy;
        SetEnergyText(previousEnergy, maxEnergy);
    }

    public ZendaTro.CurrentEnergyData GetCurrentEnergyData(ZendaTro.EnergyType type)
    {
        var gsManager = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;
        ZendaTro.EnergyData energyData = gsManager.GetGameStateProxy(ZendaTro.TeamType.User).user.GetEnergyByType(type);
        ZendaTro.CurrentEnergyData data = energyData.GetCurrentEnergyData(gsManager.tuning);

        if (useTestValue)
        {
            // Live data is still read first, then replaced entirely.
            data = new ZendaTro.CurrentEnergyData(
                ((int)testValues.x),
                ((int)testValues.y),
                long.MaxValue,
                TimeSpan.FromSeconds(testValues.z),
                TimeSpan.FromSeconds(testValues.w)
                );
        }

        return data;
    }

    public void DoDepleteEffect(int amount)
    {
        // Stored negative; UpdateEnergy adds it to the level until the level changes.
        displayDepletion = -amount;
    }

    public void DoFullRechargeEffect()
    {

    }

    public void DoPipRechargeEffect()
    {

    }

    public void OnEnterScene()
    {
        displayDepletion = 0;
        // This run isn't stored in TryResetCachedEnergyLevelsCoroutine, so OnDestroy and later
        // screen loads do not stop it.
        dalnevex.soccer.CoroutineManager.StartCoroutine(TryResetCachedEnergyLevels());
    }
}
