using System;

/// <summary>
/// Describes one debug menu entry: its label and range, where it sits, how its value is read
/// (queryCurrentValue) and how a new value is applied (updateCallback).
/// </summary>
public class GUIDebugMenuItemDefinition
{
    public string label;
    public object minimumValue;
    public object maximumValue;
    public GUIDebugMenu parentMenu;
    public GUIDebugMenuEntrySubmenu parentItem;
    public Func<GUIDebugMenuEntry, object> queryCurrentValue;
    public Action<object> updateCallback;

    /// <summary>
    /// A submenu's value is its list of entries; choosing it (the new value being the submenu)
    /// makes it the menu's active submenu.
    /// </summary>
    public static GUIDebugMenuItemDefinition CreateForSubmenu(string label, GUIDebugMenu parentMenu, GUIDebugMenuEntrySubmenu parentItem)
    {
        var definition = new GUIDebugMenuItemDefinition();
        definition.label = label;
        definition.parentMenu = parentMenu;
        definition.parentItem = parentItem;
        definition.queryCurrentValue = entry => GUIDebugMenuEntrySubmenu.QueryCurrentValue(entry);
        definition.updateCallback = value =>
        {
            if (null != parentMenu)
            {
                parentMenu.SetActiveSubmenu((GUIDebugMenuEntrySubmenu)value);
            }
        };
        return definition;
    }
}
