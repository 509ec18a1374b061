/*
 * Formats a message with string.Format and writes it to the Unity console whenever _debug is set.
 */
using UnityEngine;

namespace Interactivity
{
    public static class BallKickerDebug
    {
        static bool _debug = true;

        public static void Log(string format, params object[] args)
        {
            if (_debug == true)
                Debug.Log(string.Format (format, args));
        }
    }
}
