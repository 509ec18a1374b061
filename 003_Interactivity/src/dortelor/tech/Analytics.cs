using System.Collections.Generic;
using Swrve;

namespace dortelor.tech
{
    /// <summary>
    /// Collects the data of the next event (AddEvent...) and sends it with SendEvent as a Swrve
    /// named event. While Swrve is not initialised, events and user properties are dropped with a
    /// log line.
    /// </summary>
    public static class Analytics
    {
        public enum AnalyticEventType
        {
            CustomEvent
        }

        private static Dictionary<string, string> _eventData = new Dictionary<string, string>();
        private static byte _eventLevel = 0;
        private static int _eventValue = 0;

        private static bool SwrveReady
        {
            get { return SwrveComponent.Instance != null && SwrveComponent.Instance.SDK != null && SwrveComponent.Instance.SDK.Initialised; }
        }

        public static void AddEventDataString(string key, string value)
        {
            _eventData[key] = value;
        }

        public static void AddEventDataInt(string key, int value)
        {
            _eventData[key] = value.ToString();
        }

        public static void AddEventLevel(byte level)
        {
            _eventLevel = level;
        }

        public static void AddEventValue(int value)
        {
            _eventValue = value;
        }

        /// <summary>
        /// Sends the event with the data added since the last send, then clears that data. The
        /// level and value given here are used unless AddEventLevel / AddEventValue set others.
        /// </summary>
        public static void SendEvent(string name, byte level, int value, AnalyticEventType eventType)
        {
            Dictionary<string, string> payload = _eventData;
            payload["level"] = (_eventLevel != 0 ? _eventLevel : level).ToString();
            payload["value"] = (_eventValue != 0 ? _eventValue : value).ToString();
            payload["type"] = eventType.ToString();

            _eventData = new Dictionary<string, string>();
            _eventLevel = 0;
            _eventValue = 0;

            Debug.Log("Analytics event " + name, "analytics");
            if (SwrveReady)
            {
                SwrveComponent.Instance.SDK.NamedEvent(name, payload);
            }
        }

        public static void UpdateUserProperties(Dictionary<string, string> attributes)
        {
            if (SwrveReady)
            {
                SwrveComponent.Instance.SDK.UserUpdate(attributes);
            }
            else
            {
                Debug.LogWarning("Analytics: user properties dropped, Swrve is not initialised", "analytics");
            }
        }

        /// <summary>
        /// Push notifications go through Swrve, which ThirdPartySwrve sets up with push enabled; this
        /// host has no system prompt to show, so the request is only logged.
        /// </summary>
        public static void RequestPushPermissions()
        {
            Debug.Log("Analytics: push permissions requested", "analytics");
        }
    }
}
