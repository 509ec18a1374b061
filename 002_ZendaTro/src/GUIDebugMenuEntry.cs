/*
 * Base class for one debug menu entry. It wraps a GUIDebugMenuItemDefinition and reads its value,
 * limits, label and parents from that definition. Changes are forwarded to the definition's
 * updateCallback. Subclasses override OnGUI and GetHeight to draw themselves.
 */
using UnityEngine;


public class GUIDebugMenuEntry
{
    protected GUIDebugMenuItemDefinition mDefinition;


    public GUIDebugMenuEntry( GUIDebugMenuItemDefinition definition )
    {
        // Every entry needs an updateCallback, because OnChange calls it without any other
        // fallback.
        Debug.Assert( null != definition.updateCallback );
        mDefinition = definition;
    }

    public object GetCurrentValue()
    {
        // The definition's query delegate receives this entry, so one delegate can serve several
        // entries.
        return mDefinition.queryCurrentValue( this );
    }

    public object GetMinimumValue()
    {
        return mDefinition.minimumValue;
    }

    public object GetMaximumValue()
    {
        return mDefinition.maximumValue;
    }

    public string GetLabel()
    {
        return mDefinition.label;
    }

    protected GUIDebugMenu GetParentMenu()
    {
        return mDefinition.parentMenu;
    }

    public GUIDebugMenuEntrySubmenu GetParentMenuItem()
    {
        return mDefinition.parentItem;
    }

    public GUIDebugMenuEntrySubmenu GetRootMenuItem()
    {
        // Only meaningful for submenu entries. For a submenu, it follows parentItem links upward
        // until it reaches one with no parent, and that entry is the root.
        GUIDebugMenuEntrySubmenu result = this as GUIDebugMenuEntrySubmenu;

        Debug.Assert( null != result );

        while ( null != result.mDefinition.parentItem )
        {
            result = result.mDefinition.parentItem;
        }

        return result;
    }

    public void OnChange( object newValue )
    {
        Debug.Assert( null != mDefinition.updateCallback );
        mDefinition.updateCallback( newValue );
    }

	//	virtual methods
	public virtual bool OnGUI ( float top, float left )
	{
        // The base entry draws nothing and reports false.
        return false;
	}

    public virtual float GetHeight()
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        // Falls back to the parent menu's default element height, or 0 when the entry has no
        // parent menu.
        return ( null != parentMenu ? parentMenu.GetDefaultElementHeight() : 0.0f );
    }
}
