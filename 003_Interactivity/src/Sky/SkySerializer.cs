/*
 * Holds the shared JSON writer and reader settings. Both properties return null until
 * SetJsonSerializerSettings is called. SkyClientLogger uses the writer settings, and TuningCache
 * reads the reader settings.
 */
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;

namespace Sky
{
    public static class SkySerializer
    {
		private static JsonSerializerSettings _serializerSettings;
		private static JsonSerializerSettings _deserializerSettings;

		public static JsonSerializerSettings WriterSettings {
			get {
				return _serializerSettings;
			}
		}

		public static JsonSerializerSettings ReaderSettings {
			get {
				return _deserializerSettings;
			}
		}

		public static void SetJsonSerializerSettings(JsonSerializerSettings serializerSettings, 
													 JsonSerializerSettings deserializerSettings)
		{
			_serializerSettings = serializerSettings;
			_deserializerSettings = deserializerSettings;
		}
	}
}
