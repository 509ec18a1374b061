/*
 * Drives the options screen. On start it builds the credits text from two localized terms and
 * shows or hides the sandbox and graphics controls. Before each transition in, it loads the music,
 * sound and alert toggles from PlayerPrefs and shows the user's private team code. The toggle
 * handlers write each choice back to PlayerPrefs as 1 or 0 and apply it to the audio controller,
 * so the stored keys and the toggles stay in step across visits. The sandbox button runs a
 * coroutine that loads the sandbox screen on demand, and the graphics button slides a panel in or
 * out while no panel animation is running.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using LocalizationManager = I2.Loc.LocalizationManager;
using dalnevex.soccer;

public class UIScreen_Options : UIScreen
{
    /// <summary>
    /// Name of the music clip started when music is switched back on and it is not already playing.
    /// </summary>
    private const string MAIN_THEME_NAME = "Boot";
    /// <summary>
    /// The three PlayerPrefs keys below hold 1 for on and 0 for off; they are read in
    /// SetMusicAndSFXButtonsState and written by the matching button handlers.
    /// </summary>
    private const string MUSIC_STATE_KEY = "MusicState";
    private const string SFX_STATE_KEY = "SFXState";
    private const string ALERTS_STATE_KEY = "AlertsState";

    

    [SerializeField]
    private RecoverTeamWidget TeamCode;

    [SerializeField]
    private Toggle MusicToggle;

    [SerializeField]
    private Toggle SFXToggle;

    [SerializeField]
    private Toggle AlertToggle;

    [SerializeField]
    private TextMeshProUGUI CreditsText;

    [SerializeField]
    private GameObject SandboxButton;

    [SerializeField]
    private GameObject QualitySettingsGO;

    [SerializeField]
    private GameObject GraphicsButtonGO;

    [SerializeField]
    private Animation GraphicsPanelAnim;

    /// <summary>
    /// Clip names on GraphicsPanelAnim; while either clip is playing, graphics button presses are
    /// ignored.
    /// </summary>
    private const string GRAPHICS_ANIM_IN = "graphicsPanel_In";
    private const string GRAPHICS_ANIM_OUT = "graphicsPanel_Out";

    /// <summary>
    /// Records whether the graphics panel was last animated in; it flips only when a new animation
    /// actually starts.
    /// </summary>
    private bool _graphicsPanelVisible;

    private void Start()
    {
        string suffixText = String.Empty;
        // The suffix uses the Try form of the lookup, while the main credits term below uses the
        // plain form.
        LocalizationManager.TryGetTermTranslation("Options Screen/OPTIONS_CREDITS_SUFFIX", out suffixText);

        // The credits string is the main credits term followed directly by the suffix, with no
        // separator between them.
        StringBuilder sb = dortelor.tech.StaticStringBuilder.Init();
        sb.Append(LocalizationManager.GetTermTranslation("Options Screen/OPTIONS_CREDITS"));
        sb.Append(suffixText);
        CreditsText.text = sb.ToString();

        // The sandbox entry stays visible only when running against the dev server.
        if(!SkyConfig.isDevServer)
        {
            //hide the sandbox button on live
            SandboxButton.SetActive(false);
        }

        // This is always true here, so both the quality settings and the graphics button are shown
        // whenever they are assigned; the null checks let the screen work without them.
        var displayQualityOptions = true;
        if (QualitySettingsGO != null)
        {
            QualitySettingsGO.SetActive(displayQualityOptions);
        }

        if (GraphicsButtonGO != null)
        {
            GraphicsButtonGO.SetActive(displayQualityOptions);
        }
    }

    /// <summary>
    /// Music and SFX toggles keep whatever state they already have until a choice has been stored.
    /// Alerts default to on, because a missing key reads as 1.
    /// </summary>
    private void SetMusicAndSFXButtonsState()
    {
        if(PlayerPrefs.HasKey(MUSIC_STATE_KEY))
        {
            // The stored int goes through Convert.ToBoolean, so any nonzero value reads as on.
            MusicToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt(MUSIC_STATE_KEY));
        }

        if(PlayerPrefs.HasKey(SFX_STATE_KEY))
        {
            SFXToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt(SFX_STATE_KEY));
        }

        AlertToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt(ALERTS_STATE_KEY, 1));
    }

    protected override void OnBackButtonUndefined()
    {
        GoToSplash();
    }

    protected override void OnPreTransitionIn()
    {
        // Runs on every transition in, so the toggles always reflect the stored choices, even if
        // they were changed elsewhere.
        SetMusicAndSFXButtonsState();

        GameStateManager gameStateManager = GameStateManager.Instance;
        var gameStateProxy = gameStateManager.GetGameStateProxy(ZendaTro.TeamType.User);

        // The team code widget is filled only when the widget, the user and the private code all
        // exist.
        if (TeamCode != null && gameStateProxy.user != null && gameStateProxy.user.privateCode != null)
        {
            TeamCode.SetTeamCode(gameStateProxy.user.privateCode);
        }
    }

    public void CreditsAnimationStart()
    {
        animation.Play("CreditsAnim");
    }

    
    public override void OnPreTransitionOut()
    {
        base.OnPreTransitionOut();

        // Puts the credits text back at local position (0, -400, -10) as the screen leaves, so
        // wherever CreditsAnim left it, the text starts from the same place on the next visit.
        CreditsText.transform.localPosition = new Vector3(0.0f, -400.0f, -10.0f);
    }

    /// <summary>
    /// Asks the screen manager for the sandbox screen and treats a KeyNotFoundException as not
    /// loaded. Only in that case does it show the boot scene and wait for the sandbox load
    /// coroutine. In both cases it then shows the sandbox screen with PreviousScreenBehaviour.Add
    /// and hides the boot scene.
    /// </summary>
    private System.Collections.IEnumerator LoadSandbox()
    {
        string bootTransition = null;
        var loaded = true;
        try
        {
            ScreenManager.Instance.GetScreen<UIScreen_Sandbox>();

        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            loaded = false;
        }
        if (!loaded)
        {
            ScreenManager.Instance.ShowBootScene(true);
            yield return StartCoroutine(ScreenManager.Instance.LoadSandbox(bootTransition));
        }

        ScreenManager.Instance.ShowScreen<UIScreen_Sandbox>(UIScreen.DEFAULT_TRANSITION_IN, UIScreen.DEFAULT_TRANSITION_OUT, null, true, false, PreviousScreenBehaviour.Add);
        ScreenManager.Instance.ShowBootScene(false);
    }

    public void BTN_Sandbox_OnClick()
    {
        StartCoroutine(LoadSandbox());
    }

    /// <summary>
    /// Saves the toggle state and enables or disables music. It then forces the Music category
    /// volume to 0, and only when music is being turned on does it restore the volume to 1 and
    /// start the main theme if it is not already playing.
    /// </summary>
    public void BTN_Music_OnClick()
    {
        if(MusicToggle.isOn)
        {
            PlayerPrefs.SetInt(MUSIC_STATE_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(MUSIC_STATE_KEY, 0);
        }

        AudioController.EnableMusic(MusicToggle.isOn);

        AudioController.GetCategory("Music").Volume = 0;
        if (MusicToggle.isOn)
        {
            AudioController.GetCategory("Music").Volume = 1f;

            if (!AudioController.IsPlaying(MAIN_THEME_NAME))
            {
                AudioController.PlayMusic(MAIN_THEME_NAME);
            }
        }
    }

    public void BTN_SFX_OnClick()
    {
        if(SFXToggle.isOn)
        {
            PlayerPrefs.SetInt(SFX_STATE_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(SFX_STATE_KEY, 0);
        }

        // Sound is muted when the toggle is off, so the argument passed is the inverse of isOn.
        AudioController.MuteSound(!SFXToggle.isOn);
    }
	
	/// <summary>
	/// Only stores the alert choice; nothing else on this screen reacts to it.
	/// </summary>
	public void BTN_Alert_OnClick()
    {
        if(AlertToggle.isOn)
        {
            PlayerPrefs.SetInt(ALERTS_STATE_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(ALERTS_STATE_KEY, 0);
        }
    }


    public void BTN_HELP_OnClick()
    {
        HelpShiftUtil.ShowFAQsDialog();
    }

    public void BTN_DORTELOR_OnClick()
    {
        Application.OpenURL("http://www.studio.example");
    }

    public void BTN_PrivacyPolicy_OnClick()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    public void BTN_TermOfUse_OnClick()
    {
        Application.OpenURL("http://www.studio.example/termsofuse/");
    }

    public void BTN_Tutorials_OnClick()
    {
        ModalDialogManager modalDialogMgr = ModalDialogManager.Instance;

        modalDialogMgr.TutorialDialogs();
    }

    private bool GetIsPlayingGraphicsAnim()
    {
        return (GraphicsPanelAnim.IsPlaying(GRAPHICS_ANIM_IN) || GraphicsPanelAnim.IsPlaying(GRAPHICS_ANIM_OUT));
    }

    /// <summary>
    /// Presses made during either panel animation are ignored, so the visibility flag cannot drift
    /// from what the panel shows. Example: with the flag false, a press plays In and sets the flag
    /// true; a second press while In is still playing does nothing.
    /// </summary>
    public void BTN_Graphics_OnClick()
    {
        if (!GetIsPlayingGraphicsAnim())
        {
            if (_graphicsPanelVisible == true)
            {
                GraphicsPanelAnim.Play(GRAPHICS_ANIM_OUT);
            }
            else
            {
                GraphicsPanelAnim.Play(GRAPHICS_ANIM_IN);
            }

            _graphicsPanelVisible = !_graphicsPanelVisible;
        }
    }
}
