/*
 * Holds the whole tutorial configuration: named tutorial sequences with one chosen as active, a
 * list of trigger tutorial names, the tutorial definitions and dialog data. The JsonConverter
 * attribute sends Json.NET through ScreenTutorialsConverter, which hands both directions to the
 * static ReadJson and WriteJson here. Reading works like ScreenTutorial's: properties are matched
 * by name, unknown ones are skipped, and the loop ends at the object's closing brace. Writing
 * leaves out null members.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonConverter(typeof(ScreenTutorialsConverter))]
public class ScreenTutorials 
{
	public string SequenceKey;
	
	[JsonIgnore]
	public List<string> Sequence
	{
		get
		{
			// Looks the active sequence up on every call. A SequenceKey absent from Sequences
			// throws KeyNotFoundException, and a null key or a null Sequences also throws.
			return Sequences[SequenceKey];
		}
	}
	
	
	public Dictionary<string, List<string>> Sequences;
	
	public List<string> Trigger;
	public Dictionary<string, ScreenTutorial> Tutorials;
	public Dictionary<string, ZendaTro.TutorialDialogData> Dialogs;
	
	public static ScreenTutorials ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		// A JSON null yields a null instance. Otherwise the reader is expected to sit on the
		// object's StartObject, so the loop starts at its first property.
		if(reader.TokenType == JsonToken.Null)
		{
			return null;
		}
		ScreenTutorials instance = new ScreenTutorials();
		while(reader.Read())
		{
			if(reader.TokenType  == JsonToken.PropertyName)
			{
				switch(reader.Value.ToString())
				{
					
				case "SequenceKey":
					instance.SequenceKey = ZendaTro.JsonDeserializer.DeserializeValue<string>(reader);
					break;
				case "Sequences":
					instance.Sequences = ZendaTro.JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<string>>, string, List<string>>(reader, objectType, existingValue, serializer);
					break;
				case "Trigger":
					instance.Trigger = ZendaTro.JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer);
					break;
				case "Tutorials":
					// ScreenTutorial.ReadJson is passed to the helper, pairing with WriteJson's
					// use of ScreenTutorial.WriteJson for each tutorial.
					instance.Tutorials = ZendaTro.JsonDeserializer.DeserializeDictionaryType<Dictionary<string, ScreenTutorial>, string, ScreenTutorial>(reader, objectType, existingValue, serializer, ScreenTutorial.ReadJson);
					break;
				case "Dialogs":				
					instance.Dialogs = ZendaTro.JsonDeserializer.DeserializeDictionaryType<Dictionary<string, ZendaTro.TutorialDialogData>, string, ZendaTro.TutorialDialogData>(reader, objectType, existingValue, serializer);
					break;
					
					// Missing Value Defaults
				default:
					reader.Skip();
					break;
				}
			}
			else if(reader.TokenType  == JsonToken.EndObject)
			{
				break;
			}
		}
		return instance;
	}
	
	public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if(value == null)
		{
			writer.WriteNull();
			return;
		}
		
		var instance = (ScreenTutorials)value;
		
		writer.WriteStartObject();
		if(instance.SequenceKey != null)
		{
			writer.WritePropertyName("SequenceKey");
			writer.WriteValue(instance.SequenceKey);
		}
		
		if(instance.Sequences != null)
		{
			writer.WritePropertyName("Sequences");
			writer.WriteStartObject();
			
			// Each sequence becomes a property holding a JSON array of tutorial names, e.g.
			// "Main": ["A", "B"].
			foreach(var trigger in instance.Sequences)
			{
				writer.WritePropertyName(trigger.Key);
				writer.WriteStartArray();
				foreach(var str in trigger.Value)
				{
					writer.WriteValue(str);
				}
				writer.WriteEndArray();
			}
			
			writer.WriteEndObject();
		}
		
		
		
		if(instance.Trigger != null)
		{
			writer.WritePropertyName("Trigger");
			writer.WriteStartArray();
			foreach(var trigger in instance.Trigger)
			{
				writer.WriteValue(trigger);
			}
			writer.WriteEndArray();
		}
		
		
		if(instance.Tutorials != null)
		{
			writer.WritePropertyName("Tutorials");
			writer.WriteStartObject();
			
			foreach(var tut in instance.Tutorials)
			{
				writer.WritePropertyName(tut.Key);
				// Writes the tutorial object right after its key; a null entry comes out as JSON
				// null from that method.
				ScreenTutorial.WriteJson(writer, tut.Value, serializer);
			}
			
			writer.WriteEndObject();
		}
		
		if(instance.Dialogs != null)
		{
			writer.WritePropertyName("Dialogs");
			// Dialogs get the serializer's normal handling rather than a custom writer.
			serializer.Serialize(writer, instance.Dialogs);
		}
		
		writer.WriteEndObject();
	}
}

public class ScreenTutorialsConverter : JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		ScreenTutorials.WriteJson(writer, value, serializer);
	}
	
	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		object result = ScreenTutorials.ReadJson(reader, objectType, existingValue, serializer);
		return result;
	}
	
	public override bool CanConvert(System.Type objectType)
	{
		// IsAssignableFrom also accepts types derived from ScreenTutorials.
		return typeof(ScreenTutorials).IsAssignableFrom(objectType);
	}
}
