using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace dortelor.tech
{
	/// <summary>
	/// Handles all but the actual creating part of deserializing into a type chosen from the JSON content
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class JsonCreationConverter<T> : JsonConverter
	{
		/// <summary>
		/// Create an instance of objectType, based properties in the JSON object
		/// </summary>
		/// <param name="objectType">type of object expected</param>
		/// <param name="jObject">
		/// contents of JSON object that will be deserialized
		/// </param>
		/// <returns></returns>
		protected abstract T Create( Type objectType, JObject jObject );
		/// <summary>
		/// Also matches every type assignable to T, so subclasses go through this converter too.
		/// </summary>
		public override bool CanConvert( Type objectType )
		{
			return typeof( T ).IsAssignableFrom( objectType );
		}

		/// <summary>
		/// The whole object is loaded first so that Create can inspect its fields. A fresh reader
		/// over the same JObject then fills in the instance.
		/// </summary>
		public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
		{
			if ( reader.TokenType == JsonToken.Null )
				return null;

			// Load JObject from stream
			JObject jObject = JObject.Load( reader );

			// Create target object based on JObject
			T target = Create( objectType, jObject );

			// Populate the object properties
			serializer.Populate( jObject.CreateReader(), target );

			return target;
		}

		/// <summary>
		/// writing is not supported, but the override is required..
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="value"></param>
		public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			// Serializing a T while this converter is registered throws.
			throw new NotSupportedException();
		}

		/// <summary>
		/// A property that is present with a JSON null value still counts as existing. Only an
		/// absent key returns false.
		/// </summary>
		protected bool FieldExists( string fieldName, JObject jObject )
		{
			JToken jToken = null;
			jObject.TryGetValue( fieldName, out jToken );
			return ( jToken != null );
		}
	}
}
