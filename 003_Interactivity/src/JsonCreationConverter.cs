using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Read-only converter. Subclasses choose the concrete type from the JSON object, then the
/// serializer fills its members.
/// </summary>
public abstract class JsonCreationConverter<T> : JsonConverter
{
	protected abstract T Create(Type objectType, JObject jObject);

	public override bool CanConvert(Type objectType)
	{
		return typeof(T).IsAssignableFrom(objectType);
	}

	//Create the converter and apply all the tags off of the json as well as the parent object tags to the cocnerete class
	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		JObject jObject = JObject.Load(reader);
		T target = Create(objectType, jObject);
		// Populate uses a fresh reader over the buffered object, because the original reader has
		// already moved past it.
		serializer.Populate(jObject.CreateReader(), target);
		return target;
	}
	public override bool CanWrite
	{
		get { return false; }
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// A key that is present with a JSON null still counts, since its value is a JValue and not
	/// null.
	/// </summary>
	protected bool FieldExists(string fieldName, JObject jObject)
	{
		return jObject[fieldName] != null;
	}
}
