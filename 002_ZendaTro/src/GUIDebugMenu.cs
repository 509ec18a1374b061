/*
 * Unity component that hosts a tree of debug menu entries under a root submenu and uses a stack to
 * track which submenus are open. Its visibility comes from a show counter and from whether
 * DebugManager's crash reporter is active. Awake picks display settings for the running platform,
 * builds the root, and renames its GameObject so GetDebugMenu can find it. Opening a submenu
 * pushes it onto the stack, and popping the last one resets the root's selection data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GUIDebugMenu : MonoBehaviour
{
    //  UI rendering
    //
    enum eMenuAnchor
    {
        _anchorLeft,
        _anchorCenter,
        _anchorRight
    }

    public const int kInvalidItemIndex = -1;

    const string kName = "GUIDebugMenu";

    /// <summary>
    /// Seeds the show counter in Awake: true starts it at 1, false at 0.
    /// </summary>
    public bool InitiallyVisible = false;


    public GUIDebugMenuDisplaySettings DisplaySettings { get { return mDisplaySettings; } }
    /// <summary>
    /// Searched in order, and the first entry whose platformName matches the running platform's
    /// RuntimePlatform name is used.
    /// </summary>
    public List<GUIDebugMenuDisplaySettings> PlatformSettingsList;

    GUIDebugMenuDisplaySettings mDisplaySettings;
    GUIDebugMenuEntrySubmenu mRoot;
    Stack< GUIDebugMenuEntrySubmenu > mActiveSubmenuStack;
    /// <summary>
    /// This is a counter rather than a bool, so paired show and hide requests from several callers
    /// balance out.
    /// </summary>
    int mShowMenuCount;
    bool mExpanded;


    public static string GameObjectName
    {
        get { return kName; }
    }

    public static GUIDebugMenu GetDebugMenu()
    {
        GameObject gameObj = GameObject.Find( GameObjectName );
        GUIDebugMenu result = ( null != gameObj ? gameObj.GetComponent< GUIDebugMenu >() : null );
        return result;
    }


    void Awake()
    {
        LoadPlatformSpecificDisplaySettings();

        // Turning this off skips Unity's layout pass for OnGUI. Drawing here uses explicit Rects
        // rather than GUILayout.
        useGUILayout = false;

        mRoot = new GUIDebugMenuEntrySubmenu( GUIDebugMenuItemDefinition.CreateForSubmenu( "Debug Menu", this, null ) );
        mActiveSubmenuStack = new Stack< GUIDebugMenuEntrySubmenu >();
        mShowMenuCount = InitiallyVisible ? 1 : 0;
        mExpanded = false;

        // Setting a component's name renames its GameObject. GetDebugMenu's GameObject.Find lookup
        // depends on this.
        name = kName;
    }

    bool GetVisible()
    {
        // The menu stays hidden whenever the crash reporter has queued items, even if the counter
        // is positive.
        return ( ( 0 < mShowMenuCount ) && ( null != mRoot )&& !DebugManager.CrashReporterActive() );
    }

    public void SetVisible( bool visible )
    {
        // Starting from 1, two SetVisible(true) calls and one SetVisible(false) leave 2, so the
        // menu is still visible. The count is not clamped and can drop below zero.
        mShowMenuCount += ( visible ? 1 : -1 );
    }

    public bool GetExpanded()
    {
        return mExpanded;
    }

    public void SetExpanded( bool expanded )
    {
        mExpanded = expanded;
    }

    void OnGUIToggleButton( float top, float left )
    {
        Rect buttonRect = new Rect( top, left, DisplaySettings.guiMenuToggleButtonWidth, GetDefaultElementHeight() );
        bool wasExpanded = GetExpanded();
        // A texture takes precedence over the label. With no texture and an empty label, no toggle
        // button is drawn at all.
        if ( null != DisplaySettings.guiMenuToggleButtonTexture )
        {
            if ( GUI.Button( buttonRect, DisplaySettings.guiMenuToggleButtonTexture ) )
            {
                SetExpanded( !wasExpanded );
            }
        }
        else if ( !String.IsNullOrEmpty( DisplaySettings.guiMenuToggleButtonLabel )  )
        {
            if ( GUI.Button( buttonRect, DisplaySettings.guiMenuToggleButtonLabel ) )
            {
                SetExpanded( !wasExpanded );
            }
        }
    }

    void OnGUI()
    {}

    public GUIDebugMenuEntrySubmenu GetRootMenu()
    {
        return mRoot;
    }

    public GUIDebugMenuEntrySubmenu GetActiveSubmenu()
    {
        // Returns null when no submenu has been pushed, meaning the root level is showing.
        return ( ( null != mActiveSubmenuStack ) && ( 0 < mActiveSubmenuStack.Count ) ? mActiveSubmenuStack.Peek() : null );
    }

    public void SetActiveSubmenu( GUIDebugMenuEntrySubmenu submenu )
    {
        Debug.Assert( null != mActiveSubmenuStack );
        mActiveSubmenuStack.Push( submenu );
    }

    public GUIDebugMenuEntrySubmenu PopActiveSubmenu()
    {
        // Stack.Pop throws InvalidOperationException on an empty stack, so each pop must match an
        // earlier SetActiveSubmenu push.
        GUIDebugMenuEntrySubmenu result = mActiveSubmenuStack.Pop();
        Debug.Assert( null != result, "DebugMenu stack corrupted!" );

        // Popping back to the top level clears the root's selection so the menu starts fresh next
        // time.
        if ( mActiveSubmenuStack.Count == 0 )
        {
            mRoot.ResetSelectionData();
        }

        return result;
    }

    public float GetMenuWidth()
    {
        return mDisplaySettings.guiDebugMenuWidth;
    }

    public float GetDefaultElementHeight()
    {
        return mDisplaySettings.guiElementHeight;
    }

    public void AddMenu( GUIDebugMenuEntrySubmenu branchMenu, GUIDebugMenuEntrySubmenu childMenu )
    {
        Debug.Assert( null != branchMenu );
        Debug.Assert( null != childMenu );

        // This only takes effect while mRoot is unset. After Awake, the root built there is kept.
        if ( null == mRoot )
        {
            // default to first submenu added
            mRoot = branchMenu;
        }

        // The child is appended to the list this query returns for the branch, so it shows up as
        // the branch's last entry.
        List< GUIDebugMenuEntry > branchEntries = GUIDebugMenuEntrySubmenu.QueryCurrentValue( branchMenu );

        Debug.Assert( null != branchEntries );

        branchEntries.Add( childMenu );
    }

    void LoadPlatformSpecificDisplaySettings()
    {
        // GetValues and GetNames return the enum's members in the same order, so index i in both
        // arrays refers to the same platform.
        RuntimePlatform[] runtimePlatforms = (RuntimePlatform[])Enum.GetValues( typeof( RuntimePlatform ) );
        string[] platformNames = Enum.GetNames( typeof( RuntimePlatform ) );
        string platformName = null;

        for ( int i = 0; i < runtimePlatforms.Length; ++i )
        {
            //  get platform name
            if ( Application.platform == runtimePlatforms[ i ] ){
                platformName = platformNames[ i ];
                Debug.Log( string.Format( "RuntimePlatform= '{0}'", platformName ) );
                break;
            }
        }

        //  load platform settings if available
        if ( 0 < PlatformSettingsList.Count ){
            // The first matching entry wins. Null entries and entries with an empty platformName
            // are skipped.
            foreach( GUIDebugMenuDisplaySettings platformSettings in PlatformSettingsList ){
                if ( ( null != platformSettings )
                    && ( !string.IsNullOrEmpty( platformSettings.platformName ) ) 
                    && ( platformSettings.platformName == platformName ) )
                {
                    mDisplaySettings = platformSettings;
                    break;
                }
            }
        }

        //  use generic default if no platform settings are found
        if ( mDisplaySettings == null ){
            // When nothing matches, a fresh instance is created, carrying the field defaults
            // declared in GUIDebugMenuDisplaySettings.
            mDisplaySettings = ScriptableObject.CreateInstance< GUIDebugMenuDisplaySettings >();
        }
    }
}
