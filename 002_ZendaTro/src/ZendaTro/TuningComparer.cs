/*
 * Returns the known tuning section keys whose server copy differs from the cached one.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZendaTro.Util;

namespace ZendaTro
{
	public static class TuningComparer
	{
		public static List<string> Compare(TuningData tuningData, JObject getAllTuningResults)
		{
			System.Collections.Generic.List<string> tuningUpdateKeys = new List<string>();

			Util.Debug.Log("Comparing Cached Tuning", new object[0]);

			foreach (var element in getAllTuningResults)
			{
				string key = element.Key;

				Util.Debug.Log(key + "  " + element.Value.ToString(), new object[0]);

				if (TuningData.sections.ContainsKey(key))
				{
					JObject tuningdb = (JObject)element.Value;
					BaseDBDoc appDoc = tuningData.GetDocInfo(key);
					// A key is listed when no doc is cached for it, or when either _id or _rev
					// differs. Keys not in TuningData.sections are skipped.
					if (appDoc == null || tuningdb["_id"].Value<string>() != appDoc._id || tuningdb["_rev"].Value<string>() != appDoc._rev)
					{
						tuningUpdateKeys.Add(key);
					}
				}
			}

			return tuningUpdateKeys;
		}
	}
}
