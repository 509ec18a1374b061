/*
 * Reads a client version condition from a JSON object: a version string and a comparison kind,
 * with unknown keys skipped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZendaTro;
using System;
using System.Linq;

namespace ZendaTro
{ 
	public class ClientVersionCriteria
	{
		public string VersionNumber;
		public ComparisonTypes ComparisonType;

		/// <summary>
		/// Overridden from JsonConvertable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="objectType"></param>
		/// <param name="existingValue"></param>
		/// <param name="serializer"></param>
		/// <returns></returns>
		public static ClientVersionCriteria ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Reading begins at once, so the reader must sit before the object's StartObject. A
			// missing key keeps its default: VersionNumber stays null, and ComparisonType holds
			// the enum's zero value.
			var clientVersionCriteria = new ClientVersionCriteria();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "VersionNumber": clientVersionCriteria.VersionNumber = JsonDeserializer.DeserializeValue<string>(reader); break;
						case "ComparisonType": clientVersionCriteria.ComparisonType = JsonDeserializer.DeserializeValue<ComparisonTypes>(reader); break;
						default: reader.Skip(); break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return clientVersionCriteria;
		}
	}
}
