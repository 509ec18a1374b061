/*
 * Keeps string and JSON values under keys in one JSON file in Application.persistentDataPath,
 * reached through a single shared instance. No state is held in memory between calls. Each read
 * parses the whole file, and each change reads the file, edits the object and writes the whole
 * file back. A missing file reads as an empty object.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using tech;

namespace tech {
	public sealed class KeyChain : IKeyChain {
		private KeyChain () {}

		private static readonly KeyChain _instance = new KeyChain();

		public static KeyChain Instance {
			get{
				return _instance;
			}
		}

		public string FindString(string key) {
			JObject jobj = ReadKeyChain();
			
			if (jobj == null) { 
				return null;
			}

			// A key that is absent gives null.
			return (string)jobj[key];
		}

		public void AddString(string key, string value) {
			JObject jobj = ReadKeyChain();

			jobj[key] = value;

			WriteKeyChain (jobj);
		}

		public JObject FindJSON(string key) {
			JObject jobj = ReadKeyChain();

			// Casting to JObject throws InvalidCastException when the key holds a plain string
			// instead of an object.
			return (JObject)(jobj[key]);
		}

		public void AddJSON(string key, JObject json) {
			JObject jobj = ReadKeyChain ();

			jobj [key] = json;

			WriteKeyChain (jobj);
		}

		public void RemoveItem(string key) {
			JObject jobj = ReadKeyChain ();

			jobj.Remove(key);

			WriteKeyChain(jobj);
		}

		public JObject ReadKeyChain() {
			Debug.Log ("ReadKeyChain: " + KeyChainConstants.SKY_SAV_FILENAME);

			// A missing file yields an empty JObject, while a file that is not valid JSON makes
			// JObject.Parse throw.
			return File.Exists (KeyChainConstants.SKY_SAV_FILENAME) ? JObject.Parse(File.ReadAllText(KeyChainConstants.SKY_SAV_FILENAME)) : new JObject();
		}

		public void WriteKeyChain(JObject obj) {
			Debug.Log ("WriteKeyChain: " + KeyChainConstants.SKY_SAV_FILENAME);
			
			File.WriteAllText(KeyChainConstants.SKY_SAV_FILENAME, obj.ToString());
		}

		public void DeleteKeyChain() {
			// Clearing writes "{}" rather than deleting the file, so later reads parse an empty
			// object.
			if (ReadKeyChain () == null) {
				return;
			}

			WriteKeyChain(new JObject());
		}
	}

	public static class KeyChainConstants {
		/// <summary>
		/// The path is built when this class is first used, from Unity's persistent data folder.
		/// </summary>
		public static string SKY_SAV_FILENAME = Application.persistentDataPath + "/sky.sav"; 
	};
}
