/*
 * Holds a character's last name, first name and skin, hair and eye colour regions, and turns them
 * to and from JSON by hand. ReadJson walks the tokens, fills the field whose name matches each
 * property and skips unknown properties. WriteJson emits the same five properties in a fixed order
 * and hands each value to the serializer.
 */
using System;
using Newtonsoft.Json;


namespace ZendaTro
{
	public class AppearanceTemplate
	{	
		public NameRegion LastName;
		public NameRegion FirstName;
		public AppearanceRegion SkinColour;
		public AppearanceRegion HairColour;
		public AppearanceRegion EyeColour;
	
		/// <summary>
		/// A field whose property never appears in the JSON stays null. Property names are matched
		/// case-sensitively, because a switch on a string compares ordinally.
		/// </summary>
		public static AppearanceTemplate ReadJson(
			JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			AppearanceTemplate s = new AppearanceTemplate();
	
			string sPropertyName;
	
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					sPropertyName = reader.Value.ToString();
					switch(sPropertyName)
					{
						case "LastName":
						{
							s.LastName = JsonDeserializer.DeserializeValue<NameRegion>(reader);
							break;
						}
						case "FirstName":
						{
							s.FirstName = JsonDeserializer.DeserializeValue<NameRegion>(reader);
							break;
						}
						case "SkinColour":
						{
							s.SkinColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
							break;
						}
						case "HairColour":
						{
							s.HairColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
							break;
						}
						case "EyeColour":
						{
							s.EyeColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
							break;
						}
						default:
						{
							// Skip moves past the whole value of an unrecognised property, nested
							// objects and arrays included.
							reader.Skip();
							break;
						}
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// An EndObject token ends the loop. If the input runs out first, Read returns
					// false and the partly filled template is returned.
					break;
				}
			}
	
			return s;
		}
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null value is written as JSON null, not as an empty object.
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
	
			AppearanceTemplate s = (AppearanceTemplate)value;
	
			writer.WriteStartObject();
	
			writer.WritePropertyName("LastName");
			serializer.Serialize(writer, s.LastName);
	
			writer.WritePropertyName("FirstName");
			serializer.Serialize(writer, s.FirstName);
	
			writer.WritePropertyName("SkinColour");
			serializer.Serialize(writer, s.SkinColour);
	
			writer.WritePropertyName("HairColour");
			serializer.Serialize(writer, s.HairColour);
	
			writer.WritePropertyName("EyeColour");
			serializer.Serialize(writer, s.EyeColour);
			
			writer.WriteEndObject();
		}
	}
}
