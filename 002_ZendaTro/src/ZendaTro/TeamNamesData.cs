using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
	/// <summary>
	/// Wired through a converter so only TeamNames is read and written and any other property is
	/// skipped.
	/// </summary>
	[JsonConverter(typeof(TeamNamesDataConverter))]
	public class TeamNamesData
	{
		public List<string> TeamNames;

		public static TeamNamesData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			TeamNamesData instance = new TeamNamesData(); 
			// Loops until the closing EndObject; a missing TeamNames leaves the list null.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					switch (reader.Value.ToString())
					{
						case "TeamNames":
							instance.TeamNames = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer, null);
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return instance;
		}
		
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null value is written as JSON null, not as an empty object.
			if(value == null)
			{
				writer.WriteNull();
				return;
			}
			
			TeamNamesData data = (TeamNamesData)value;
			writer.WriteStartObject();
			writer.WritePropertyName("TeamNames");
			serializer.Serialize(writer, data.TeamNames);
			writer.WriteEndObject();
		}
	}

	public class TeamNamesDataConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			TeamNamesData.WriteJson(writer, value, serializer);
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return TeamNamesData.ReadJson(reader, objectType, existingValue, serializer);
		}
		
		public override bool CanConvert(Type objectType)
		{
			return typeof(TeamNamesData).IsAssignableFrom(objectType);
		}
	}
}
