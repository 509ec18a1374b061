/*
 * Bridges ZendaTro.Analytics delegate hooks to dortelor.tech.Analytics. Initialize subscribes each
 * static method below to its matching hook, and Terminate removes them. Most methods pass their
 * arguments straight through. SendEventWithDefaults first attaches standard user and session
 * fields, and SendEvent converts its int event type to the library enum.
 */
using dortelor.tech;
using ZendaTro;
using System;
using System.Collections.Generic;

namespace dalnevex.soccer
{
    /// <summary>
    /// Connects ZendaTro analytics hooks to dortelor.tech.Analytics; Initialize and Terminate must
    /// be paired, or handlers fire twice or stay attached.
    /// </summary>
    public static class Analytics
    {
        public static void Initialize () {
			ZendaTro.Analytics.sendEventWithDefaults += SendEventWithDefaults;
			ZendaTro.Analytics.addDefaultEventData += AddDefaultEventData;
			ZendaTro.Analytics.addEventLevel += AddEventLevel;
			ZendaTro.Analytics.addEventValue += AddEventValue;
			ZendaTro.Analytics.addEventDataInt += AddEventDataInt;
			ZendaTro.Analytics.addEventDataString += AddEventDataString;
			ZendaTro.Analytics.sendEvent += SendEvent;
			ZendaTro.Analytics.updateUserProperties += UpdateUserProperties;
			ZendaTro.Analytics.requestPushPermissions += RequestPushPermissions;
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so calling this without
        /// Initialize is harmless.
        /// </summary>
        public static void Terminate () {
			ZendaTro.Analytics.sendEventWithDefaults -= SendEventWithDefaults;
			ZendaTro.Analytics.addDefaultEventData -= AddDefaultEventData;
			ZendaTro.Analytics.addEventLevel -= AddEventLevel;
			ZendaTro.Analytics.addEventValue -= AddEventValue;
			ZendaTro.Analytics.addEventDataInt -= AddEventDataInt;
			ZendaTro.Analytics.addEventDataString -= AddEventDataString;
			ZendaTro.Analytics.sendEvent -= SendEvent;
			ZendaTro.Analytics.updateUserProperties -= UpdateUserProperties;
			ZendaTro.Analytics.requestPushPermissions -= RequestPushPermissions;
        }

        /// <summary>
        /// Adds the default fields, then sends the event with level 0 and event type CustomEvent.
        /// The value argument is passed through unchanged.
        /// </summary>
        public static void SendEventWithDefaults (string name, int value = 0) {
            AddDefaultEventData();
			dortelor.tech.Analytics.SendEvent (name, 0, value, dortelor.tech.Analytics.AnalyticEventType.CustomEvent);
        }

        public static void AddDefaultEventData () {
			var gameState = Manager<GameStateManager>.Instance;
            // Integer division by 1000 truncates, so 125,400 becomes 125.
            int sessionTimeInSeconds = MainBootstrap.SessionTimeTicks / 1000;
            // DateTime.ToString uses the current culture's format, so the text varies by device
            // locale.
            string currentUTCTime = System.DateTime.UtcNow.ToString();
            var proxy = gameState.GetGameStateProxy(TeamType.User);
			// The full user set is added only when the manager is initialized and a user proxy
			// with a user exists. Otherwise only the time and session-length fields go out.
			if (Manager<GameStateManager>.Initialized == true && proxy != null && proxy.user != null) {
				var user = proxy.user;
                dortelor.tech.Analytics.AddEventDataString ("CurrentUTCTime", currentUTCTime);
				dortelor.tech.Analytics.AddEventDataString ("TeamID", user.teamid);
				dortelor.tech.Analytics.AddEventDataString ("UserID", user._id);
                dortelor.tech.Analytics.AddEventDataInt ("SessionTime", sessionTimeInSeconds);
				dortelor.tech.Analytics.AddEventDataInt ("SessionNumber", user.sessionNumber);
				// Both balances are looked up by currency type in the user's balance table.
				dortelor.tech.Analytics.AddEventDataInt ("PremiumBalance", user.currency.balance [CurrencyType.Premium]);
				dortelor.tech.Analytics.AddEventDataInt ("StandardBalance", user.currency.balance [CurrencyType.Standard]);
				dortelor.tech.Analytics.AddEventDataInt ("GamesStarted", user.gamesStarted);
            } else {
                dortelor.tech.Analytics.AddEventDataString("CurrentUTCTime", currentUTCTime);
                dortelor.tech.Analytics.AddEventDataInt("SessionTime", sessionTimeInSeconds);
            }
        }

		public static void AddEventValue (int value) {
			dortelor.tech.Analytics.AddEventValue (value);
		}

		public static void AddEventLevel (byte level) {
			dortelor.tech.Analytics.AddEventLevel (level);
		}

		public static void AddEventDataInt (string key, int value)  {
            dortelor.tech.Analytics.AddEventDataInt (key, value);
        }

		public static void AddEventDataString (string key, string value) {
            dortelor.tech.Analytics.AddEventDataString (key, value);
        }

		public static void SendEvent(string name, byte level = 0, int value = 0, int eventType = 0) {
			// The int is cast to the enum without range checks, so any value passes through. For
			// example, 0 maps to the enum member with value 0.
			dortelor.tech.Analytics.AnalyticEventType eventTypeEnum = (dortelor.tech.Analytics.AnalyticEventType)eventType;
            dortelor.tech.Analytics.SendEvent(name, level, value, eventTypeEnum);
        }

		public static void UpdateUserProperties(Dictionary<string, string> attributes) {
			dortelor.tech.Analytics.UpdateUserProperties (attributes);
		}

		public static void RequestPushPermissions() {
			dortelor.tech.Analytics.RequestPushPermissions ();
		}
	}
}
