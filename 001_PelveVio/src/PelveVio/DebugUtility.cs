using System;
using System.Text;

using UnityEngine;
using Object = UnityEngine.Object;

namespace PelveVio
{
    /// <summary>
    /// Used to filter out the logged messages.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// A false return stops both the OnLog listeners and the logger output for that message.
        /// </summary>
        bool CanDisplayMessage(string tag, LogType type, string message);
    }

    /// <summary>
    /// Used to format logged messages, for all loggers
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// The returned string is what the platform logger prints. Listeners never see it.
        /// </summary>
        string FormatMessage(string tag, string message, LogType type);
    }

    /// <summary>
    /// The interface that platform specific loggers inherit from
    /// </summary>
    interface IBaseLogger
    {
        /// <summary>
        /// showStackTrace may be ignored. Only the Debug level on Android and iOS acts on it.
        /// </summary>
        void Debug(string message, UnityEngine.Object context, bool showStackTrace);
        void Warning(string message, UnityEngine.Object context, bool showStackTrace);
        void Error(string message, UnityEngine.Object context, bool showStackTrace);
    }

    /// <summary>
    /// A simple implementation of the IFilter interface
    /// </summary>
    public class BasicFilter : IFilter
    {
        public bool CanDisplayMessage(string tag, LogType type, string message)
        {
            // Every message passes. This is the fallback Initialize installs when no filter is
            // given.
            return true;
        }
    }

    /// <summary>
    /// A simple implementation of the IFormatter interface
    /// </summary>
    public class BasicFormatter : IFormatter
    {
        public string FormatMessage(string tag, string message, LogType type)
        {
            // The output is "[Type]-[Tag]: message". For example, Error with tag "Net" and message
            // "lost" becomes "[Error]-[Net]: lost". A null tag gives "[]".
            StringBuilder output = new StringBuilder();

            output.Append("[");
            output.Append(type.ToString());
            output.Append("]");

            output.Append("-");

            output.Append("[");
            output.Append(tag);
            output.Append("]");

            output.Append(": ");

            output.Append(message);

            return output.ToString();
        }
    }

    /// <summary>
    /// The logger used for the Editor platform
    /// </summary>
    class EditorLogger : IBaseLogger
    {
        /// <summary>
        /// The editor logger always goes through Unity's console, whatever showStackTrace says.
        /// </summary>
        public void Debug(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.Log(message, context);
        }

        public void Warning(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        public void Error(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    /// <summary>
    /// The logger used for the Android platform
    /// </summary>
    class AndroidLogger : IBaseLogger
    {
        public void Debug(string message, UnityEngine.Object context, bool showStackTrace)
        {
            // When false, the message bypasses Unity's log and goes to standard output, so the
            // context object is dropped.
            if (showStackTrace)
            {
                UnityEngine.Debug.Log(message, context);
            }
            else
            {
                System.Console.WriteLine(message);
            }
        }

        /// <summary>
        /// Warnings and errors always go through Unity, regardless of the flag.
        /// </summary>
        public void Warning(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        public void Error(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    /// <summary>
    /// The logger used for the IOS platform
    /// </summary>
    class IOSLogger : IBaseLogger
    {
        public void Debug(string message, UnityEngine.Object context, bool showStackTrace)
        {
            // Same rule as Android: with the flag off, the message goes to standard output and the
            // context object is lost.
            if (showStackTrace)
            {
                UnityEngine.Debug.Log(message, context);
            }
            else
            {
                System.Console.WriteLine(message);
            }
        }

        public void Warning(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        public void Error(string message, UnityEngine.Object context, bool showStackTrace)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }
}
