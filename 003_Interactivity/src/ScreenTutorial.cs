/*
 * Holds one tutorial's definition and reads and writes it as JSON by hand. ReadJson walks the
 * reader token by token and fills the known properties into a new instance whose constructor has
 * already set the defaults. It keeps the OnStart, Script and OnComplete arrays as raw JArrays and
 * stops at the object's closing brace. WriteJson writes only the properties that are set or differ
 * from the defaults, so a default-valued instance becomes a shorter object that reads back the
 * same.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptOut)]
public class ScreenTutorial
{
	/// <summary>
	/// These must match the field initializers and constructor, because WriteJson omits a value
	/// equal to them and reading then relies on the instance's own default; for example, LoopCount
	/// 1 is not written, and reading back leaves the constructor's 1.
	/// </summary>
	private const int LoopCount_DEFAULT = 1;
	private const int InventoryModifer_DEFAULT = -1;
	private const bool AutoMarkComplete_DEFAULT = true;

	//This value should really be called ShowScreenId.but i didn't want muck with changing it when i didn't need too.
	public string ShowScreen;
	//MUST USE NEWTON - JsonPropertyAttribute.DefaultValueHandlingProperty seems to be broken.
	public Dictionary<TutorialTrigger, string> ScreenTrigger;
	public TutorialEventData Trigger_OnTutorialEvent;
	public bool AutoMarkComplete = true;
	// Used when two tutorials use the same scripts, but just/s change the element 
	public int LoopCount = 1;
	public int InventoryModifer = -1;
	public JArray OnStart;
	public JArray Script;
	public JArray OnComplete;
	/// <summary>
	/// This is used outside the scope of deserailization to supply the name of the tutorial.
	/// </summary>
	[JsonIgnore]
	public string Name;

	public ScreenTutorial()
	{
		LoopCount = 1;
		InventoryModifer = -1;
	}
	
	public static ScreenTutorial ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		ScreenTutorial instance = new ScreenTutorial();
		// Each case must leave the reader at the end of its value, so the next Read lands on
		// another property name or on this object's EndObject.
		while(reader.Read())
		{
			if(reader.TokenType  == JsonToken.PropertyName)
			{
				switch(reader.Value.ToString())
				{
				
					case "ShowScreen":
						instance.ShowScreen = ZendaTro.JsonDeserializer.DeserializeValue<string>(reader);
						break;
					case "ScreenTrigger":
						instance.ScreenTrigger = ZendaTro.JsonDeserializer.DeserializeDictionaryType<Dictionary<TutorialTrigger, string>, TutorialTrigger, string>(reader, objectType, existingValue, serializer);
						break;
					case "Trigger_OnTutorialEvent":				
						instance.Trigger_OnTutorialEvent = TutorialEventData.ReadJson(reader, objectType, existingValue, serializer);
						break;
					case "LoopCount":
						instance.LoopCount = ZendaTro.JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "InventoryModifer":
						instance.InventoryModifer = ZendaTro.JsonDeserializer.DeserializeValue<int>(reader);
						break;
					case "AutoMarkComplete":
						instance.AutoMarkComplete = ZendaTro.JsonDeserializer.DeserializeValue<bool>(reader);
						break;
					case "OnStart":
						reader.Read(); //Consume "PropertyName" token
						// JArray.Load needs the array's StartArray as the current token, which is
						// why the Read above moves past the property name.
						instance.OnStart = JArray.Load(reader);
						break;
					case "Script":
						reader.Read(); //Consume "PropertyName" token
						instance.Script = JArray.Load(reader);
						break;
					case "OnComplete":
						reader.Read();
						instance.OnComplete = JArray.Load(reader);
						break;
						
					// Missing Value Defaults
					default:
						// Skip on a property name steps over its whole value, nested objects and
						// arrays included, so unknown properties are ignored.
						reader.Skip();
						break;
				}
			}
			else if(reader.TokenType  == JsonToken.EndObject)
			{
				break;
			}
		}
		// Properties absent from the JSON keep the constructor and initializer defaults; Name is
		// never read here.
		return instance;
	}
	
	public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if(value == null)
		{
			writer.WriteNull();
			return;
		}
		
		var instance = (ScreenTutorial)value;
		writer.WriteStartObject();

		// An empty ShowScreen is treated like null and left out.
		if(!String.IsNullOrEmpty(instance.ShowScreen))
		{
			writer.WritePropertyName("ShowScreen");
			writer.WriteValue(instance.ShowScreen);
		}

		if(instance.ScreenTrigger != null)
		{
			writer.WritePropertyName("ScreenTrigger");
			writer.WriteStartObject();
			foreach(var trigger in instance.ScreenTrigger)
			{
				// Keys are written with the TutorialTrigger enum's ToString, so member names
				// appear as the JSON property names.
				writer.WritePropertyName(trigger.Key.ToString());
				writer.WriteValue(trigger.Value);
			}
			writer.WriteEndObject();
		}

		if(instance.Trigger_OnTutorialEvent != null)
		{
			writer.WritePropertyName("Trigger_OnTutorialEvent");
			TutorialEventData.WriteJson(writer, instance.Trigger_OnTutorialEvent, serializer);
		}

		if(instance.LoopCount != LoopCount_DEFAULT)
		{
			writer.WritePropertyName("LoopCount");
			writer.WriteValue(instance.LoopCount);
		}

		if(instance.InventoryModifer != InventoryModifer_DEFAULT)
		{
			writer.WritePropertyName("InventoryModifer");
			writer.WriteValue(instance.InventoryModifer);
		}

		if(instance.AutoMarkComplete != AutoMarkComplete_DEFAULT)
		{
			writer.WritePropertyName("AutoMarkComplete");
			writer.WriteValue(instance.AutoMarkComplete);
		}

		// The arrays go back through the serializer unchanged, mirroring ReadJson's raw JArray
		// load.
		if(instance.OnStart != null)
		{
			writer.WritePropertyName("OnStart");
			serializer.Serialize(writer, instance.OnStart);
		}

		if(instance.Script != null)
		{
			writer.WritePropertyName("Script");
			serializer.Serialize(writer, instance.Script);
		}

		if(instance.OnComplete != null)
		{
			writer.WritePropertyName("OnComplete");
			serializer.Serialize(writer, instance.OnComplete);
		}

		writer.WriteEndObject();
	}
}
