using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
	// <summary>
	// Swrvable is used to define tuningData that can be overridden by the Swrve campaigns by adding parameters, for example:
	//    days_since_signup_start
	//    days_since_signup_end
	//
	// The base attribute is the default used when there are no tags.
	//
	// Tag attributes look like this:
	//    tags_groups = LowSpender200MedSpender400
	//    tag_value_0 = 2023
	//    tag_value_1 = 2022
	//
	// This will result in swrveable attributes like these:
	//    tags_LowSpender200_days_since_signup_start = 10
	//    tags_LowSpender200_days_since_signup_end = 40
	//    tags_MedSpender400_days_since_signup_start = 20
	//    tags_MedSpender400_days_since_signup_end = 60
	//
	// </summary>

	public class SwrveData<T>
	{
		/// <summary>
		/// Values are keyed by variant name; "_default" is the base value used when no tag applies.
		/// </summary>
		public Dictionary<string, T> data;

		public string swrveKey = "_default";
		
		public SwrveData()
		{
			data = new Dictionary<string, T>();
		}

		/// <summary>
		/// Returns default(T) (null for reference types) when the current key has no entry, with no
		/// fallback to "_default".
		/// </summary>
		public T GetData()
		{
			T result;
			data.TryGetValue(swrveKey, out result);
			return result;
		}

		/// <summary>
		/// Overwrites only the entry for the current key.
		/// </summary>
		public void SetData(T value)
		{
			data[swrveKey] = value;
		}
	}


	// JSON converter for Swrveable tuning data.
	// This is needed because Newtonsoft applies converter recursively to every sub-element
	// of the Swrveable match data obejct, including both the root AND the value in the dictionary.
	// This leads to infinite recursion.
	//
	// So to work around that, we use this lazy JSON converter, which only attaches to
	// the top level object.
	public  class SwrveDataConverter<T> : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if(value == null)
			{
				writer.WriteNull();
				return;
			}
			SwrveData<T> data = (SwrveData<T>)value;
			writer.WriteStartObject();
			writer.WritePropertyName("swrveKey");
			writer.WriteValue(data.swrveKey);
			writer.WritePropertyName("data");
			serializer.Serialize(writer, data.data);
			writer.WriteEndObject();
		}

		/// <summary>
		/// Reads properties until the end of the object; unknown property names are not skipped, so
		/// their values are walked token by token by the loop.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			SwrveData<T> data = new SwrveData<T>();
			while(reader.Read())
			{
				if(reader.TokenType == JsonToken.PropertyName)
				{
					switch(reader.Value.ToString())
					{
						case "swrveKey":
							data.swrveKey = JsonDeserializer.DeserializeValue<string>(reader);
						break;
						case "data":
						{
							data.data = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, T>, string, T>(reader, objectType, existingValue, serializer, null);
						}
						break;
					}
				}
				else if(reader.TokenType == JsonToken.EndObject)
				{
					// Stops at the first EndObject token, which closes this object once the inner
					// values are consumed by their deserializers.
					break;
				}
			}
			return data;
		}

		public override bool CanConvert(Type objectType)
		{
			// Also matches subclasses of SwrveData<T>.
			return typeof(SwrveData<T>).IsAssignableFrom(objectType);
		}
	}
}
