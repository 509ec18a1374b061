/*
 * Lazy singleton that manages tuning data cached as one JSON file per section under
 * persistentDataPath, plus a tuning signature stored in PlayerPrefs and attached to every Sky
 * request. Init must run before any disk operation, because it sets the base path; Instance alone
 * leaves that path null, so no cache is found yet. PopulateLocalTuningCache seeds the folder from
 * a bundled Resources blob, which TuningCacheLoader splits into files, unless the bundled sha1
 * matches the stored one. LoadCachedTuningFromDisk reads those files into a TuningData, and
 * LoadTuningDocs applies server results and saves them in the background. ClearCache deletes the
 * folder and marks the cache as absent for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dortelor.game;
using Sky;
using ZendaTro;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tuning = ZendaTro.TuningData;

namespace Sky
{
    public class TuningCache
    {
        private static TuningCache _instance = null;
        private string tuningCacheBasePath;
        private TuningData _tuningData;

        private static readonly string signatureKey = "SkyTuningSignature";
        private static readonly string cacheFilename = "SkyTuningCache";

        private static readonly string tuningKey = String.Empty;
        public static readonly string LocalTuningCacheFilePath = "dortelor/tuning/" + cacheFilename + "/";
        /// <summary>
        /// Starts true and is set false only by ClearCache, never back to true here, so after a
        /// clear CacheTuningExists stays false even if the folder is recreated.
        /// </summary>
        private static bool tuningExists = true;

        /// <summary>
        /// The first access creates the instance and loads the signature. Because the base path is
        /// still null then, the signature found is the fresh default until Init runs.
        /// </summary>
        public static TuningCache Instance {
			get{
		        if (_instance == null) {
		            _instance = new TuningCache ();
                    _instance.LoadSavedTuningSignature();
		        }
		        return _instance;
			}
			private set {}
        }

        /// <summary>
        /// Calling Init after Instance is first touched is what lets a saved signature load,
        /// because only now can the cache folder be found.
        /// </summary>
        public void Init() {
            tuningCacheBasePath = Application.persistentDataPath + "/" + cacheFilename + "/";
            LoadSavedTuningSignature();
        }

        public TuningSignature tuningSignature {get; private set;}
        private string tuningCachePath {
            get {
                    return tuningCacheBasePath;
            }
        }
        public TuningData tuningData {
            get {
                return _tuningData;
            }
            private set {
                _tuningData = value;
            }
        }

        /// <summary>
        /// Stores the signature as serialized JSON. The JObject overload below stores the server's
        /// raw JSON instead, and both are read back by LoadSavedTuningSignature.
        /// </summary>
        public void UpdateTuningSignature(TuningSignature signature)
        {
            tuningSignature = signature;
            PlayerPrefs.SetString (signatureKey, JsonConvert.SerializeObject (signature));
        }

        public void UpdateTuningSignature(JObject signature) {
            tuningSignature = TuningSignature.Create(signature);
			PlayerPrefs.SetString (signatureKey, signature.ToString ());
        }

        /// <summary>
        /// A saved signature is used only when the cache folder exists, so a cleared cache always
        /// gets a fresh default. If the folder exists but nothing was saved, the current value is
        /// kept, which is null on first load.
        /// </summary>
        private void LoadSavedTuningSignature()
        {
            if (CacheTuningExists()) {
                string sig = PlayerPrefs.GetString(signatureKey);
                if (sig != string.Empty) {
                    tuningSignature = JsonConvert.DeserializeObject<TuningSignature>(sig);
                }
            } else {
                tuningSignature = new TuningSignature();
            }
        }

        /// <summary>
        /// Runs on a Loom background thread, and callers don't wait for the files.
        /// </summary>
        private void AsyncSaveCacheToDisk (JObject getTuningResults)
        {
            dortelor.tech.Loom.RunAsync (() => {
                SaveCacheToDisk (getTuningResults);
            });
        }

        private void SaveCacheToDisk(JObject getTuningResults)
        {
            string path = tuningCachePath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var serializer = global::Newtonsoft.Json.JsonSerializer.Create (SerializerSettings.WriterSettings);
            // Each top-level property becomes its own file. For example, {"Items": {...}} is
            // written to the base path plus "/Items.json".
            foreach (KeyValuePair<string, JToken> pair in getTuningResults) {
                using (var sw = new StreamWriter (path + "/" + pair.Key + ".json")) {
                    using (var jsonTextWriter = new JsonTextWriter (sw)) {
                        jsonTextWriter.Formatting = Formatting.Indented;
                        serializer.Serialize (jsonTextWriter, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Update the local tuning cache instantly when server tuning is the same as the local tuning,
        /// but we haven't copied the files to the iOS/android filesystem.
        /// </summary>
        /// <returns>
		/// True if the cached copy was up to date.
        /// </returns>
        public bool UpdateLocalTuningCacheHashToken() {
            bool isTuningUpdated = false;
            string localHashPath = LocalTuningCacheFilePath + "sha1";
            string persistentHashPath = tuningCacheBasePath + "sha1.txt";
            TextAsset shaText = UnityEngine.Object.Instantiate(Resources.Load<TextAsset>(localHashPath)) as TextAsset;
            if (File.Exists(persistentHashPath)) {
                string cachedHash = File.ReadAllText(persistentHashPath);
                isTuningUpdated = shaText.text == cachedHash;
            }
            // On a mismatch or a missing file, the bundled hash is written at once. After a false
            // result, the stored hash already matches, so the caller must go on to repopulate the
            // cache.
            if (!isTuningUpdated) {
                File.WriteAllBytes(persistentHashPath, shaText.bytes);
            }
            UnityEngine.Object.Destroy(shaText);
            return isTuningUpdated;
        }

        public void PopulateLocalTuningCache()
        {
            // The && short-circuit means sha1.txt is written only when the folder already exists.
            // After a first extraction there is no sha1.txt yet, so the next launch extracts once
            // more and then records the hash.
            if (CacheTuningExists() && UpdateLocalTuningCacheHashToken()) {
                return;
            }
            string path = tuningCachePath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string localAssetPath = LocalTuningCacheFilePath + "tuning_cache";
            TextAsset textAsset = Resources.Load<TextAsset>(localAssetPath);
            if (textAsset != null) {
                TextAsset inst = UnityEngine.Object.Instantiate(textAsset) as TextAsset;
                byte[] bytes = inst.bytes;
                // Sections are written straight into the base path. Parse errors go to
                // Debug.Assert rather than throwing.
                TuningCacheLoader.Load(bytes, tuningCacheBasePath, Debug.Assert);
                UnityEngine.Object.Destroy(inst);                
            }
        }

        public bool CacheTuningExists()
        {
            return tuningExists && Directory.Exists(tuningCachePath);
        }

        /// <summary>
        /// Only sections listed in Tuning.sections are read, and missing files are skipped. The
        /// method returns true whenever the folder exists, even if no files were loaded. On false,
        /// tuningData is an empty instance.
        /// </summary>
        public bool LoadCachedTuningFromDisk()
        {
            if (CacheTuningExists())
            {
                var settings = SkySerializer.ReaderSettings;
                var path = tuningCachePath;
                tuningData = new TuningData ();
                foreach (var kv in Tuning.sections) {
                    var fname = path + "/" + kv.Key + ".json";
                    if (File.Exists (fname)) {
                        using (var sr = new StreamReader (fname)) {
                            Tuning.LoadTuningDoc (tuningData, sr, kv.Key, kv.Value);
                        }
                    }
                }
                return true;
            }
            else
            {
                tuningData = new TuningData();
                return false;
            }
        }

        /// <summary>
        /// Unlike the static ClearCache, this also resets the in-memory signature.
        /// </summary>
        private void _ClearCache () {
            tuningSignature = new TuningSignature ();
            TuningCache.ClearCache();
        }

        /// <summary>
        /// Any error while deleting is swallowed. tuningExists is cleared first, so the cache
        /// counts as gone even if the delete fails.
        /// </summary>
        public static void ClearCache ()
        {
            tuningExists = false;
            try
            {
                string path = Application.persistentDataPath + "/" + cacheFilename + "/";
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception)
            {
            }
        }

        private static Document __AOT_Hint () {
            return new Document ();
        }

        /// <summary>
        /// tuningData must already be set, for example by LoadCachedTuningFromDisk, before this
        /// runs. The in-memory data is updated first, the disk save happens in the background, and
        /// the game-state transaction is sent without waiting for the save.
        /// </summary>
        public void LoadTuningDocs(JObject getTuningResults)
        {
            Tuning.LoadTuningDocs(tuningData, getTuningResults);

            AsyncSaveCacheToDisk(getTuningResults);
            dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.SendCurrentTransactionToServer("LoadTuningDocs");
        }
    }

    /// <summary>
    /// Splits a blob made of alternating lines, a section name followed by that section's JSON, and
    /// writes each JSON line to the section's .json file.
    /// </summary>
    public static class TuningCacheLoader
	{
		private enum TuningCacheParseState {
			SectionName,
			JsonValue
		}

		// Byte[] is never dirty, but it's usefoul to communicate whether we ate some characters from <byte[]>
		static void EatWhitespace (byte[] bytes, ref int i, ref int next) {
			while (i < bytes.Length && IsDelimiter (bytes [i])) {
				i++;
			}
			// Leaves i on the last delimiter so the caller's loop increment lands on the next
			// content byte, and sets next to that byte. For example, with "A\r\n{" and i at 1, the
			// loop stops at 3, i becomes 2 and next becomes 3.
			i--;
			next = i + 1;
		}

		static bool IsDelimiter (byte curr) {
			return curr == '\r' || curr == '\n';
		}

		/// <summary>
		/// Flags an empty section name, or a value that doesn't start with '{' and end with '}'.
		/// </summary>
		static bool IsError (string section, byte[] bytes, int start, int end) {
			bool result = false;
			result = result || string.IsNullOrEmpty(section);
			result = result || bytes[start] != '{';
			result = result || bytes[end] != '}';
			return result;
		}

		/// <summary>
		/// Example: "Items\n{"a":1}\n". At i=5 the name "Items" is read and startIdx becomes 6. At
		/// i=13, size is 7 and bytes 6 to 12 run from '{' to '}', so they are written to
		/// Items.json. The loop then returns to reading a section name.
		/// </summary>
		public static List<string> Load (byte[] bytes, string tuningCacheBasePath, Action<bool, string> AssertFn) {
			var totalTuningSections = new List<string> ();
			var parseState = TuningCacheParseState.SectionName;
			int startIdx = 0;
			var currSection = string.Empty;
			for (int i = 0; i < bytes.Length; i++) {
				if (IsDelimiter (bytes [i])) {
					if (parseState == TuningCacheParseState.SectionName) {
						currSection = System.Text.Encoding.UTF8.GetString (bytes, startIdx, i - startIdx);
						parseState = TuningCacheParseState.JsonValue;
						EatWhitespace (bytes, ref i, ref startIdx);
					}
					else if (parseState == TuningCacheParseState.JsonValue) {
						int size = i - startIdx;
						int endIdx = i - 1;
						if (IsError (currSection, bytes, startIdx, endIdx)) {
							// On an error, the assert is called and that section is skipped, but
							// parsing goes on with the next line.
							AssertFn (false, string.Format ("Error loading '{0}'. start='{1}', end='{2}'.", currSection, (char)bytes [startIdx], (char)bytes [i]));
						}
						else {
							string path = tuningCacheBasePath + currSection + ".json";
							using (var fs = new FileStream (path, FileMode.Create)) {
								using (var writer = new BinaryWriter (fs)) {
									writer.Write (bytes, startIdx, size);
								}
							}
							totalTuningSections.Add (currSection);
						}
						parseState = TuningCacheParseState.SectionName;
						EatWhitespace (bytes, ref i, ref startIdx);
					}
					else {
						AssertFn (false, "TuningCacheParseState:" + parseState.ToString ());
					}
				}
			}
			// The blob must end with a newline after the last JSON line. Otherwise the last
			// section is never written and this assert fails.
			AssertFn(parseState == TuningCacheParseState.SectionName, "Section failed to parse: " + currSection + "  . Is the JSON missing?");
			return totalTuningSections;
		}
    }
}
