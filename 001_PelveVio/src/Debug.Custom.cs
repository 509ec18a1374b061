using System;
using System.Text;

using UnityEngine;
using Object = UnityEngine.Object;

using PelveVio;

public class Debug
{
    /// <summary>
    /// Used to initialize this class
    /// </summary>
    /// <param name="platform">Determines the logger used to output the debug messages</param>
    /// <param name="format">The formatter to use when outputting the debug messages</param>
    /// <param name="filter">The filter to use when determining if a message should go through or not</param>
    /// <param name="defaultTag">If any debug functions omit the tag, this determines what tag is defaulted to</param>
    /// <param name="displayStackTraces">Determines if it should display debug info for where a specific message was logged</param>
    public static void Initialize(Platform platform, IFormatter format, IFilter filter, string defaultTag, bool displayStackTraces)
    {
        // Fields are assigned first and any null or empty argument is replaced below, so after
        // this call the formatter, filter and tag are never null or empty.
        Debug.filter = filter;
        Debug.format = format;
        Debug.defaultTag = defaultTag;
        Debug.platform = platform;
        Debug.displayStackTraces = displayStackTraces;

        if (format == null)
        {
            Debug.format = new BasicFormatter();
        }

        if (filter == null)
        {
            Debug.filter = new BasicFilter();
        }

        if (string.IsNullOrEmpty(defaultTag))
        {
            Debug.defaultTag = "Default";
        }

        // There is no default case, so a value outside the enum keeps whatever logger was set
        // before, which may still be null.
        switch (platform)
        {
            case Debug.Platform.Editor: 
            { 
                logger = new EditorLogger(); 
                break; 
            }
            case Debug.Platform.Android:
            { 
                logger = new AndroidLogger(); 
                break; 
            }
            case Debug.Platform.IOS: 
            { 
                logger = new IOSLogger(); 
                break; 
            }
        }
    }
    /// <summary>
    /// Used to determine which logger to use
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// Editor is 0, so the static platform field's starting value and an uninitialized enum
        /// both pick the editor logger.
        /// </summary>
        Editor = 0,
        Android,
        IOS
    }
    
    //Variables
    //Events
    /// <summary>
    /// Called when there is a new log
    /// </summary>
    public static System.Action<string> OnLog;

    /// <summary>
    /// Called by the Dispose function
    /// </summary>
    public static System.Action OnHaltLogging;

    //Private
    private static Platform platform = Platform.Editor; //is set in the Initialize based on the value passed in
    private static IFormatter format = null;
    private static IFilter filter = null; 
    private static IBaseLogger logger = null;
    private static string defaultTag = null; 
    private static bool displayStackTraces = true;


    //Functions
    /// <summary>
    /// Logging function.
    /// Used to help fill out the tags and platform dependant stuff to transition smoothly between the differnt debug classes
    /// </summary>
    /// <param name="type">Type of the message - Diplay tag and colouring depend on the type of the message</param>
    /// <param name="message">The message</param>
    private static void PrintLog(LogType type, string tag, string message, UnityEngine.Object context = null)
    {
        //Validity check for formatter, logger, and filter
        if (filter == null || format == null || logger == null)
        {
            // Lazy setup on first use keeps the current platform and stack-trace flag but installs
            // BasicFormatter, BasicFilter and the "Default" tag. A filter or formatter that was
            // passed earlier is kept only if none of the three checked fields was null.
            Initialize(Debug.platform, null, null, string.Empty, Debug.displayStackTraces);
        }

        //Filter out messages
        if (!filter.CanDisplayMessage(tag, type, message))
        {
            // A filtered-out message reaches neither OnLog listeners nor the logger.
            return;
        }

        // Listeners are called before formatting, so they get the raw tag and message, not the
        // formatter's output. This happens even for log types the switch below does not route.
        CallOnLog(type, tag, message);

        //Format out message
        message = format.FormatMessage(tag, message, type);

        //Log depending on the message type
        switch (type)
        {
            // Only Log, Warning and Error reach the logger. Other LogType values, such as Assert
            // and Exception, produce no logger output here.
            case LogType.Log:
                {
                    logger.Debug(message, context, Debug.displayStackTraces);
                    break;
                }
            case LogType.Warning:
                {
                    logger.Warning(message, context, Debug.displayStackTraces);
                    break;
                }
            case LogType.Error:
                {
                    logger.Error(message, context, Debug.displayStackTraces);
                    break;
                }
        }
    }

    /// <summary>
    /// This builds a short listener string of the form "Type[-Tag]: message". For example, Warning
    /// with tag "Net" and message "lost" gives "Warning-Net: lost". With the default tag it gives
    /// "Warning: lost".
    /// </summary>
    private static void CallOnLog(LogType type, string tag, string message)
    {
        // With no subscribers, no string is built.
        if (Debug.OnLog != null)
        {
            //form the message
            StringBuilder output = new StringBuilder();

            //add the type
            output.Append(type.ToString());

            //add a tag if its not the default tag
            if (tag != Debug.defaultTag)
            {
                output.Append("-");
                output.Append(tag);
            }

            //add separator
            output.Append(": ");

            //add a simple version of the message
            output.Append(message);

            //send this string
            Debug.OnLog(output.ToString());
        }
    }


    /// <summary>
    /// Called to clean up everything that Debug has used.
    /// Clears the log events and unity's log callback.
    /// </summary>
    public static void Dispose()
    {
        //Call the log dispose events
        if (Debug.OnHaltLogging != null)
        {
            // Halt handlers run before the events are cleared, so each subscriber is told once.
            // After Dispose, nothing is notified until listeners subscribe again.
            Debug.OnHaltLogging();
        }
        
        //Clear out events
        Debug.OnLog = null;
        // Dispose leaves the logger, filter and formatter in place, so logging still works after
        // it, just without listeners.
        Debug.OnHaltLogging = null;

        //Clear unity's log callback
        Application.RegisterLogCallback(null);
    }

    //Unity Wrappers
    #region Unity Wrappers
    //Asserts
    /// <summary>
    /// Assert a boolean condition - log an exception if the boolean condition is false
    /// </summary>
    /// <param name="condition">boolean condition to check</param>
    public static void Assert(bool condition)
    {
        // An empty message makes the logged exception text " False".
        TestAssert(condition, string.Empty);
    }

    /// <summary>
    /// Assert a boolean condition - log an exception with a message if the boolean condition is false
    /// </summary>
    /// <param name="condition">boolean condition to check</param>
    /// <param name="message">message to log when the condition fails</param>
    public static void Assert(bool condition, string message)
    {
        TestAssert(condition, message);
    }

    //Drawing Lines
    /// <summary>
    /// Draw a line in game view
    /// </summary>
    /// <param name="start">Line starting position in world space</param>
    /// <param name="end">line ending position in world space</param>
    /// <param name="color">Color of the line to be displayed</param>
    /// <param name="duration">duration for which the line has to be visible on game view</param>
    /// <param name="depth_test">show the line on top of all the objects on game view or not</param>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depth_test)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depth_test);
    }

    /// <summary>
    /// Draw a line in game view
    /// </summary>
    /// <param name="start">Line starting position in world space</param>
    /// <param name="end">line ending position in world space</param>
    /// <param name="color">Color of the line to be displayed</param>
    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
        UnityEngine.Debug.DrawLine(start, end, color);
    }

    /// <summary>
    /// Draw a line in game view
    /// </summary>
    /// <param name="start">Line starting position in world space</param>
    /// <param name="end">line ending position in world space</param>
    /// <param name="color">Color of the line to be displayed</param>
    /// <param name="duration">duration for which the line has to be visible on game view</param>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration);
    }

    /// <summary>
    /// Draw a ray in game view
    /// </summary>
    /// <param name="start">Ray starting position in world space</param>
    /// <param name="dir">direction in which the ray will be shot</param>
    /// <param name="color">Color of the ray to be displayed</param>
    /// <param name="duration">duration for which the ray has to be visible on game view</param>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration);
    }

    //Logs
    /// <summary>
    /// Log a message to the Unity Console
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display</param>
    public static void Log(object message)
    {
        // The message is converted with ToString() before filtering, so a null message throws
        // NullReferenceException here instead of logging.
        PrintLog(LogType.Log, defaultTag, message.ToString(), null);
    }

    /// <summary>
    /// Log a message to the Unity Console
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display</param>
    /// <param name="tag">String or object to be converted to string representation for display</param>
    public static void Log(object message, string tag)
    {
        // The tag is passed through unchanged. Null or empty tags do not fall back to the default
        // tag.
        PrintLog(LogType.Log, tag, message.ToString(), null);
    }

    /// <summary>
    /// Log a message to the Unity Console
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display</param>
    /// <param name="context">Object to which the message applies</param>
    public static void Log(object message, UnityEngine.Object context)
    {
        PrintLog(LogType.Log, defaultTag, message.ToString(), context);
    }

    /// <summary>
    /// Log a message to the Unity Console
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display</param>
    /// <param name="context">Object to which the message applies</param>
    public static void Log(object message, UnityEngine.Object context, string tag)
    {
        // The parameter order (message, context, tag) matters: a string passed as the second
        // argument selects the tag overload instead.
        PrintLog(LogType.Log, tag, message.ToString(), context);
    }


    /// <summary>
    /// Log the warning message to Unity console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    public static void LogWarning(object message)
    {
        // Warnings have no (message, context, tag) overload, so a context-bearing warning always
        // uses the default tag.
        PrintLog(LogType.Warning, defaultTag, message.ToString());
    }

    /// <summary>
    /// Log the warning message to Unity console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    public static void LogWarning(object message, string tag)
    {
        PrintLog(LogType.Warning, tag, message.ToString());
    }

    /// <summary>
    /// Log the warning message to Unity console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    /// <param name="context">Object to which the message applies</param>
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        PrintLog(LogType.Warning, defaultTag, message.ToString(), context);
    }


    /// <summary>
    /// Log a error message to the Unity Console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    public static void LogError(object message)
    {
        PrintLog(LogType.Error, defaultTag, message.ToString());
    }

    /// <summary>
    /// Log a error message to the Unity Console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    public static void LogError(object message, string tag)
    {
        PrintLog(LogType.Error, tag, message.ToString());
    }

    /// <summary>
    /// Log a error message to the Unity Console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    /// <param name="context">Object to which the message applies</param>
    public static void LogError(object message, UnityEngine.Object context)
    {
        PrintLog(LogType.Error, defaultTag, message.ToString(), context);
    }

    /// <summary>
    /// Log a error message to the Unity Console
    /// </summary>
    /// <param name="message">Message to be logged</param>
    /// <param name="context">Object to which the message applies</param>
    public static void LogError(object message, UnityEngine.Object context, string tag)
    {
        PrintLog(LogType.Error, tag, message.ToString(), context);
    }

    /// <summary>
    /// Exceptions go straight to Unity. They skip the filter, the formatter, the platform logger
    /// and OnLog listeners.
    /// </summary>
    public static void LogException(Exception e)
    {
        UnityEngine.Debug.LogException(e);
    }
    #endregion

    //Private
    static private void TestAssert(bool conditionOK, string message)
    {
        // The condition is appended to the text, so it always ends in " False". For example,
        // Assert(false, "hp") logs an exception with message "hp False".
        if (!conditionOK)
            LogException(new Exception(message + " " + conditionOK));
    }
}
