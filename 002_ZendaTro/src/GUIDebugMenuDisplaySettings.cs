/*
 * ScriptableObject holding the look of the debug menu for one platform. GUIDebugMenu picks the
 * instance whose platformName equals the running RuntimePlatform's name and otherwise falls back
 * to a new instance with these defaults.
 */
using UnityEngine;


public class GUIDebugMenuDisplaySettings : ScriptableObject
{
    public string platformName;                                             //  platform name corresponding this instance
    public GUISkin debugMenuSkin;                                           //  menu skin/theme to use. leave null to use the default.
    /// <summary>
    /// Used in preference to guiMenuToggleButtonLabel when set.
    /// </summary>
    public Texture2D guiMenuToggleButtonTexture;                                //  "guide" menu toggle button
    public Color defaultColor = Color.white;                                //  default element color
    public Color booleanToggleColor = Color.white;                         //  item text color
    public Color numericLabelColor = Color.white;                           //  item text color
    public Color numericSliderColor = Color.white;
    public Color enumLabelColor = Color.white;
    public Color enumValueColor = Color.white;
    public Color textLabelColor = Color.white;
    public Color textValueColor = Color.white;
    public Color submenuLabelColor = Color.white;
    public Color callbackLabelColor = Color.white;
    public string toolbarCollapsedPrefix = "[+]";
    public string toolbarExpandedPrefix = "[-]";
    public string submenuPostfix = "...";
    public float guiMenuToggleButtonWidth = 64.0f;
    /// <summary>
    /// Drawn only when no toggle texture is set. Leaving it empty as well removes the toggle
    /// button.
    /// </summary>
    public string guiMenuToggleButtonLabel = "DEBUG";
    public float guiToolbarButtonWidth = 200.0f;
    /// <summary>
    /// Serves as the toggle button's height and as each entry's default height in
    /// GUIDebugMenuEntry.GetHeight.
    /// </summary>
    public float guiElementHeight = 64.0f;
    /// <summary>
    /// Returned by GUIDebugMenu.GetMenuWidth.
    /// </summary>
    public float guiDebugMenuWidth = 300.0f;
    public float guiElementPadding = 5.0f;
    public float guiScrollBarThicknessHint = 18.0f;
}
