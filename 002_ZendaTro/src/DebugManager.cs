/*
 * Unity component that other code finds by its GameObject name. It holds crash-reporter layout
 * settings and a CrashOccurrence event raised through OnCrashOccurrence. CrashReporterActive
 * reports whether its crash queue holds anything, and GUIDebugMenu checks that to hide itself
 * while the reporter is up.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;



public class DebugManager : MonoBehaviour
{
    public event EventHandler CrashOccurrence;

    private static DebugManager _instance;

    public class CrashEventArgs : EventArgs
    {
        public string message;
        public string stackTrace;

        public CrashEventArgs( string inMessage, string inStackTrace )
        {
            message = inMessage;
            stackTrace = inStackTrace;
        }
    }

    /// <summary>
    /// CrashReporterActive treats this queue as active only when it exists and holds at least one
    /// item.
    /// </summary>
    private Queue mCrashQueue;
    private HashSet< IDebugLogger > debugLoggers = new HashSet< IDebugLogger >();

    const string kName = "DebugManager";

    [SerializeField]
    internal GUISkin crashReporterSkin;
    [SerializeField]
    internal bool includeDebugLogWithCrashEmail = true;
    [SerializeField]
    internal float crashReporterElementInset = 10.0f;
    [SerializeField]
    internal float crashReporterButtonWidth = 100.0f;
    [SerializeField]
    internal float crashReporterButtonHeight = 60.0f;
    [SerializeField]
    internal string crashReporterDismissButtonLabel = "Quit";
    [SerializeField]
    internal string crashReporterSkipButtonLabel = "Dev Skip";
    [SerializeField]
    internal string crashReporterEmailButtonLabel = "Email";
    [SerializeField]
    internal string crashReporterEmailDestination = "crash@yourdomain";
    [SerializeField]
    internal string crashReporterDebugLogEmailToggleLabel = "+log";

    [SerializeField] internal bool Enabled = true;
    public List<Func<string>> CustomLines = new List<Func<string>>();

    public static string GameObjectName
    {
        get { return kName; }
    }

    public static DebugManager GetDebugManager()
    {
        // GameObject.Find returns only active objects, so an inactive or missing DebugManager
        // object gives null here.
        GameObject gameObj = GameObject.Find( GameObjectName );
        DebugManager result = null != gameObj ? gameObj.GetComponent< DebugManager >() : null;
        return result;
    }

    public static bool CrashReporterActive()
    {
        DebugManager instance = GetDebugManager();
        // This is true only when all three hold: a manager was found, its queue exists and the
        // queue is non-empty. A missing manager therefore counts as no crash.
        return ( null != instance && null != instance.mCrashQueue && 0 < instance.mCrashQueue.Count );
    }

    void Awake()
    { }

    void OnDestroy()
    { }

    public static void RegisterLogger( IDebugLogger logger )
    { }

    protected virtual void OnCrashOccurrence( CrashEventArgs eventArgs )
    {
        // Without this check, raising the event with no subscribers would throw a
        // NullReferenceException.
        if ( CrashOccurrence != null )
        {
            CrashOccurrence( this, eventArgs );
        }
    }

    public void NotifyCrashReporter( string message, string stackTrace )
    {
    }

    private string URIEncodeString( string inString )
    {
        // Only spaces, tabs, newlines and carriage returns are escaped, so "a b\n" becomes
        // "a%20b%0A". Every other character, including '%' and '&', passes through unchanged.
        return inString.Replace(" ","%20").Replace("\t","%09").Replace("\n","%0A").Replace("\r","%0D");
    }
}
