/*
 * Forwards each analytics call to the static event of the same name, and does nothing when no
 * handler is attached.
 */
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// Analytics calls of the game state library. The library sends nothing itself: each call is
    /// passed to whatever the host hooked on (the client's dalnevex.soccer.Analytics.Initialize),
    /// and is dropped where nothing is hooked, as on the server.
    /// </summary>
    public static class Analytics
    {
        /// <summary>
        /// Passed to sendEvent handlers as an int: CustomEvent 0, PurchaseEvent 1, IAPEvent 2.
        /// </summary>
        public enum AnalyticEventType
        {
            CustomEvent = 0,
            PurchaseEvent,
            IAPEvent,
        }

        /// <summary>
        /// Handlers attach with +=; when several are attached to one event, each runs in the order
        /// it was added.
        /// </summary>
        public static event Action<string, int> sendEventWithDefaults;
        public static event Action addDefaultEventData;
        public static event Action<byte> addEventLevel;
        public static event Action<int> addEventValue;
        public static event Action<string, int> addEventDataInt;
        public static event Action<string, string> addEventDataString;
        public static event Action<string, byte, int, int> sendEvent;
        public static event Action<Dictionary<string, string>> updateUserProperties;
        public static event Action requestPushPermissions;

        /// <summary>
        /// The value defaults to 0 when the caller leaves it out.
        /// </summary>
        public static void SendEventWithDefaults(string name, int value = 0)
        {
            if (sendEventWithDefaults != null) sendEventWithDefaults(name, value);
        }

        public static void AddDefaultEventData()
        {
            if (addDefaultEventData != null) addDefaultEventData();
        }

        public static void AddEventLevel(byte level)
        {
            // The level is a byte, so it ranges from 0 to 255.
            if (addEventLevel != null) addEventLevel(level);
        }

        public static void AddEventValue(int value)
        {
            if (addEventValue != null) addEventValue(value);
        }

        public static void AddEventDataInt(string key, int value)
        {
            if (addEventDataInt != null) addEventDataInt(key, value);
        }

        public static void AddEventDataString(string key, string value)
        {
            if (addEventDataString != null) addEventDataString(key, value);
        }

        /// <summary>
        /// The enum is cast to int because the sendEvent handler takes an int, not
        /// AnalyticEventType.
        /// </summary>
        public static void SendEvent(string name, byte level, int value, AnalyticEventType eventType)
        {
            if (sendEvent != null) sendEvent(name, level, value, (int)eventType);
        }

        public static void UpdateUserProperties(Dictionary<string, string> attributes)
        {
            if (updateUserProperties != null) updateUserProperties(attributes);
        }

        public static void RequestPushPermissions()
        {
            if (requestPushPermissions != null) requestPushPermissions();
        }
    }
}
