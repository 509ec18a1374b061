using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace dalnevex.soccer
{
	public class LocalizationManager : Manager<LocalizationManager>
	{
		public bool UseTextFallback = false;

		public delegate void UpdateCallback();
		private UpdateCallback mUpdateCallback;

		// A loader instance to fetch our localization update asset
		private AssetBundleLoader loader = new AssetBundleLoader();

		public override void Init()
		{
			// Set from the device language on startup; SetLanguage can change it later.
			SetLanguage(GetStartupLanguage());
		}

		public string GetStartupLanguage()
		{
			// set the starting language based on the device settings
			string humanLanguage = dortelor.tech.PlatformSettings.GetLanguage();
			// Any device language not in the enabled list falls back to English.
			if (Array.IndexOf(dortelor.game.AppInfo.EnabledLanguages, humanLanguage) < 0)
			{
				// default to English
				humanLanguage = "English";
			}
			return humanLanguage;
		}

		/// <summary>
		/// Set the language the game will use for display.
		/// </summary>
		/// <param name="language">The language string must be one of the ones tuned in [LocalizationManager.prefab][Bible Source]
		/// under the "Languages" field.</param>
		public void SetLanguage(string language)
		{
			// Asian languages switch on the system font fallback, which
			// LocalizeTextFallbackBehaviour reads in Awake.
			UseTextFallback = (Array.IndexOf(dortelor.game.AppInfo.AsianLanguages, language) >= 0);
			I2.Loc.LocalizationManager.CurrentLanguage = language;
		}

		/// <summary>
		/// Called when the text bible update bundle has been loaded; loads the text bible asset from it.
		/// </summary>
		/// <param name="error">The load error, or null when the bundle was loaded.</param>
		public void LoadBundleCallback(string error)
		{
			// On load error the callback still runs, so the caller always receives a completion
			// signal.
			if (error == null)
			{
				loader.LoadAssetAsync("dortelor/textbibleupdate", typeof(TextAsset),
				                      LoadAssetCallback);
			}
			else if (mUpdateCallback != null)
			{
				mUpdateCallback();
			}
		}
		
		/// <summary>
		/// Apply the most recent bibleupdate text bible file, to provide overiding and extra localization entries.
		/// </summary>
		/// <param name="asset">The loaded text bible asset, or null when none was found.</param>
		public void LoadAssetCallback(UnityEngine.Object asset)
		{
			if (null != asset) {
				TextAsset fileData = (TextAsset)asset;
				foreach (var source in I2.Loc.LocalizationManager.Sources) {
                    // Merge mode applies the update over every source, replacing matching keys and
                    // adding new ones.
                    source.Import_CSV(null, fileData.text, eSpreadsheetUpdateMode.Merge, ',');
                }
				I2.Loc.LocalizationManager.LocalizeAll();
			}

			// Runs whether or not an asset was found.
			if (mUpdateCallback != null)
			{
				mUpdateCallback();
			}

			// now that we have applied the text bible, unload the bundle.
			loader.UnloadBundle(true);
		}

		/// <summary>
		/// Picks the text update bundle for this platform and loads it; callback is called once,
		/// either now or after the load finishes.
		/// </summary>
		public void UpdateTextBible(ZendaTro.AssetBundleData textBibleData, UpdateCallback callback)
		{
			mUpdateCallback = callback;

			// If we have a text bible available, load it
			if (textBibleData != null)
			{
				ZendaTro.Platform deviceType = ZendaTro.Util.Platform.ConvertRuntimePlatform(Application.platform);
				if (textBibleData.AssetBundles.ContainsKey(deviceType))
				{
					List<ZendaTro.VersionedAssetBundleInfo> assetBundles = textBibleData.AssetBundles[deviceType];
					ZendaTro.VersionedAssetBundleInfo targetAssetBundleInfo = null;
					List<ZendaTro.VersionedAssetBundleInfo> premierAssetBundles = new List<ZendaTro.VersionedAssetBundleInfo>();
					foreach (ZendaTro.VersionedAssetBundleInfo assetBundle in assetBundles)
					{
						if (assetBundle.ClientVersionCriteria == null)
						{
							// A bundle with no version criteria is the default; when several
							// exist, the last one in the list is used.
							targetAssetBundleInfo = assetBundle;
						}
						else
						{
							premierAssetBundles.Add(assetBundle);
						}
					}
					
					// The first bundle whose version criteria match the client version overrides
					// the default.
					foreach (ZendaTro.VersionedAssetBundleInfo assetBundle in premierAssetBundles)
					{
						dortelor.tech.VersionNumber clientVersionNumber = new dortelor.tech.VersionNumber ("1.0.2");
						dortelor.tech.VersionNumber assetBundleNumber = new dortelor.tech.VersionNumber(assetBundle.ClientVersionCriteria.VersionNumber);
						bool assetBundleApplies = CompareVersionNumbers(clientVersionNumber, assetBundle.ClientVersionCriteria.ComparisonType, assetBundleNumber);
						if (assetBundleApplies)
						{
							targetAssetBundleInfo = assetBundle;
							break;
						}
					}
					
					if (targetAssetBundleInfo != null)
					{
						// The file name is keyed by the bundle's MD5, so changed content gets a
						// new URL.
						string url = SkyConfig.cdnHost + "textbible_" + targetAssetBundleInfo.AssetBundleInfo.MD5 + ".unity3d";

						uint crc = targetAssetBundleInfo.AssetBundleInfo.CRC;

						int cacheVersion = 1;
						loader.LoadBundleAsync(url, cacheVersion, crc, LoadBundleCallback);
						return;
					}
				}
			}

			if (callback != null) {
				callback();
			}
		}
		
		public static bool CompareVersionNumbers(dortelor.tech.VersionNumber num1, ZendaTro.ComparisonTypes comparisonType, dortelor.tech.VersionNumber num2)
		{
			switch (comparisonType)
			{
			case ZendaTro.ComparisonTypes.EQUAL_TO:
				return num1 == num2;
			case ZendaTro.ComparisonTypes.NOT_EQUAL_TO:
				return num1 != num2;
			case ZendaTro.ComparisonTypes.GREATER_THAN_OR_EQUAL_TO:
				return num1 >= num2;
			case ZendaTro.ComparisonTypes.GREATER_THAN:
				return num1 > num2;
			case ZendaTro.ComparisonTypes.LESS_THAN:
				return num1 < num2;
			case ZendaTro.ComparisonTypes.LESS_THAN_OR_EQUAL_TO:
				return num1 <= num2;
			// Unknown comparison types never match.
			default:
				return false;
			}
		}
	}
}
