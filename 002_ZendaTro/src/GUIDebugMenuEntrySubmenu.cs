using System.Collections.Generic;

/// <summary>
/// A debug menu entry that holds other entries.
/// </summary>
public class GUIDebugMenuEntrySubmenu : GUIDebugMenuEntry
{
    List<GUIDebugMenuEntry> mEntries = new List<GUIDebugMenuEntry>();
    int mSelectedIndex = -1;

    public GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition definition) : base(definition)
    {
    }

    /// <summary>
    /// The entries of a submenu; null for any other entry.
    /// </summary>
    public static List<GUIDebugMenuEntry> QueryCurrentValue(GUIDebugMenuEntry entry)
    {
        GUIDebugMenuEntrySubmenu submenu = entry as GUIDebugMenuEntrySubmenu;
        return (null != submenu ? submenu.mEntries : null);
    }

    /// <summary>
    /// Forgets which entry was selected.
    /// </summary>
    public void ResetSelectionData()
    {
        mSelectedIndex = -1;
    }
}
