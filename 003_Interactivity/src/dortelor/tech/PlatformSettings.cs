/*
 * Static helpers that read Android device and platform facts, mostly through Unity's Java bridge.
 * They build a lazily cached dictionary of device identifiers, read the JVM http proxy properties,
 * parse an OS version out of SystemInfo.operatingSystem, pick a display-quality tier from a cached
 * screen size, and map the system language to a name. SetScreenDim must run before
 * GetDisplayQuality, because the tier is computed only from the cached resolution, which stays at
 * 0x0 until then. GetDeviceIDs calls GetOSVersion to decide whether the android.os.Build fields
 * are read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using tech;

namespace dortelor.tech
{
	public static class PlatformSettings
	{
	#region Android Crypto Ids
		/// <summary>
		/// IsMatch is unanchored, so any token containing a digit or a dot matches. For "Android OS
		/// 4.4.2" the tokens "Android" and "OS" fail and "4.4.2" is taken.
		/// </summary>
		private const string REGEX_VALID_CHARACTERS = "[0-9.]";
		private static Regex sRegexValid = new Regex(REGEX_VALID_CHARACTERS);

		/// <summary>
		/// Stays null until DeviceIDs is first read. After that the same dictionary is returned, so
		/// later changes on the device are not picked up.
		/// </summary>
		private static Dictionary<string, System.Object> _deviceIDs = null;
		public static Dictionary<string, System.Object> DeviceIDs
		{
			get
			{
				if (_deviceIDs == null)
				{
					_deviceIDs = GetDeviceIDs();
				}
				return _deviceIDs;
			}
		}

		/// <summary>
		/// Only stores the size that GetDisplayQuality later reads. Nothing else in this class
		/// updates it.
		/// </summary>
		public static void SetScreenDim(int width, int height)
		{
			Debug.Log(string.Format("Caching Screen Resolution at {0}x{1}", width, height));
			sCachedScreenDim.width = width;
			sCachedScreenDim.height = height;
		}

		private static Dictionary<string, System.Object> GetDeviceIDs()
		{
			// "android_uid" is the only key that is always present. Every other key below is added
			// only when the Java call returns a non-null value.
			var machineId = SystemInfo.deviceUniqueIdentifier;
			var ids = new Dictionary<string, System.Object>
			{
				{ "android_uid", machineId }
			};

			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				if (unityPlayer != null)
				{
					AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					// Settings.Secure.getString needs the content resolver, not the activity
					// itself, as its first argument.
					AndroidJavaObject ResApplicationContext = activity.Call<AndroidJavaObject>("getContentResolver");

					// android id
					using (AndroidJavaClass Secure = new AndroidJavaClass("android.provider.Settings$Secure"))
					{
						string android_id = Secure.CallStatic<string>("getString", ResApplicationContext, "android_id");
						if (android_id != null)
						{
							ids["android_id"] = android_id;
						}
					}
					
					// WiFi mac address
					AndroidJavaObject wifiObj = activity.Call<AndroidJavaObject>("getSystemService", "wifi");
					if (wifiObj != null)
					{
						AndroidJavaObject wifiInfo = wifiObj.Call<AndroidJavaObject>("getConnectionInfo");
						string mac = wifiInfo.Call<string>("getMacAddress");
						if (mac != null)
						{
							ids["android_wifi_mac"] = mac;
						}
					}

					// imei id
					AndroidJavaObject telephonyManager = activity.Call<AndroidJavaObject>("getSystemService", "phone");
					if (telephonyManager != null)
					{
						// requires READ_PHONE_STATE permission
						string imei = telephonyManager.Call<string>("getDeviceId");
						if (imei != null)
						{
							ids["android_imei"] = imei;
						}
					}
				}
			}

			VersionNumber gingerbread = new VersionNumber("2.3");
			VersionNumber osVersion = GetOSVersion();

			// The Build fields are read only when the parsed OS version is at least 2.3. If no
			// version token is found, the version parses from "0" and this block is skipped.
			if (osVersion >= gingerbread)
			{
				using (AndroidJavaObject build = new AndroidJavaObject("android.os.Build"))
				{
					if (build != null)
					{
						// requires READ_PHONE_STATE permission
						string serialId = build.GetStatic<string>("SERIAL");
						if (serialId != null)
						{
							ids["android_serial"] = serialId;
						}

						string model = build.GetStatic<string>("MODEL");
						if (model != null)
						{
							ids["android_model"] = model;
						}

						// Stores the number as re-parsed by GetOSVersion, not the raw
						// SystemInfo.operatingSystem text.
						string version = GetOSVersion().ToString();
						if (version != null)
						{
							ids["android_version"] = version;
						}
					}
				}
			}

			return ids;
		}
	#endregion

	#region Android Network Settings
		public static PlatformSettings.ProxySettings AndroidGetProxySettings()
		{
			PlatformSettings.ProxySettings proxySettings = new PlatformSettings.ProxySettings();

			// retrieve the android proxy settings using the java api
			using (AndroidJavaClass javaClass = new AndroidJavaClass("java/lang/System"))
			{
				proxySettings.hostname = javaClass.CallStatic<string>("getProperty", "http.proxyHost", string.Empty);
				string port_str = javaClass.CallStatic<string>("getProperty", "http.proxyPort", "0");

				proxySettings.port = Convert.ToInt32(port_str);
			}

			if (proxySettings.port != 0 && proxySettings.hostname != string.Empty)
			{
				proxySettings.enabled = true;
			}

			return proxySettings;
		}
	#endregion

	#region Proxy
		/// <summary>
		/// Plain holder whose defaults mean "no proxy": disabled, empty host, port 0.
		/// </summary>
		public class ProxySettings
		{
			public bool enabled;
			public string hostname;
			public int port;

			public ProxySettings()
			{
				this.enabled = false;
				this.hostname = string.Empty;
				this.port = 0;
			}

			/// <summary>
			/// Builds the string whether or not enabled is set, and always uses the http scheme.
			/// </summary>
			public string GetUri()
			{
				return "http://" + this.hostname + ":" + this.port;
			}
		}

		public static PlatformSettings.ProxySettings GetProxySettings()
		{
			return AndroidGetProxySettings();
		}
	#endregion

	#region OS Version
		/// <summary>
		/// Splits on spaces and takes the first token that contains a digit or a dot. Returns a
		/// version built from "0" when no token matches.
		/// </summary>
		public static VersionNumber GetOSVersion()
		{
			string systemInfo = SystemInfo.operatingSystem;
			char[] delim = {' '};
			string[] parts = systemInfo.Split(delim);
			string versionStr = "0";

			for (int i = 0; i < parts.Length; i++)
			{
				if (sRegexValid.IsMatch(parts[i]))
				{
					versionStr = parts[i];
					break;
				}
			}

			return new VersionNumber(versionStr);
		}
	#endregion

	#region Display Quality
		public enum DisplayQuality
		{
			SD
			, HD
		};

		/// <summary>
		/// A default struct with width and height 0 until SetScreenDim is called.
		/// </summary>
		private static Resolution sCachedScreenDim;

		public static void SetQualityBasedOnDevice()
		{
		}
		/// <summary>
		/// Only width decides the tier: 2048x1536 is HD and 1920x1080 is SD. The assert only logs,
		/// so with no cached size the width is 0 and SD is returned.
		/// </summary>
		public static DisplayQuality GetDisplayQuality()
		{
			Debug.Assert(sCachedScreenDim.width > 0 && sCachedScreenDim.height > 0, "Cannot determine if game is HD/SD - Defaulting to SD");

			if (sCachedScreenDim.width >= 2048)
			{
				return DisplayQuality.HD;
			}

			return DisplayQuality.SD;
		}
	#endregion

	    public static string GetLanguage ()
	    {
            // Returns the SystemLanguage enum name. Unknown maps to "English", and Chinese gets a
            // suffix.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Unknown:
                    Debug.LogWarning("The system language of this application is Unknown - defaulting to English");
                    return SystemLanguage.English.ToString();
                // Traditional and Simplified Chinese are told apart by the device language locale:
                case SystemLanguage.Chinese:
                    AndroidJavaObject jlocale = (new AndroidJavaClass("java/util/Locale")).CallStatic<AndroidJavaObject>("getDefault");
                    string locale = jlocale.Call <string>("toString");
                    // Only the exact locale "zh_TW", compared case-insensitively, gives
                    // "Chinese_Traditional". Every other Chinese locale, including "zh_HK", falls
                    // through to "Chinese_Simplified".
                    if ( System.String.Equals( locale, "zh_TW", System.StringComparison.OrdinalIgnoreCase ) /* this is TW specific Tranditional chinese:http://docs.oracle.com/javase/tutorial/i18n/locale/create.html */ )
                        return SystemLanguage.Chinese.ToString() + "_Traditional";
                    
                    // Simplified Chinese doesn't have a specific category for SE Asian (e.g. Singapore), so we use it by default
                    return SystemLanguage.Chinese.ToString() + "_Simplified";
                default:
                    return Application.systemLanguage.ToString();
            }
	    }
	}
}
