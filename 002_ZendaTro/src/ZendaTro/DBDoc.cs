/*
 * Gives each stored document an identity taken from its type, and reads and writes typed document
 * wrappers as JSON. A new Document takes its runtime type's full name as both Type and _id, so
 * each document class has one default id, which MakeID<T> reproduces without an instance. DBDoc<T>
 * adds a revision string and a typed Data payload. DBDocConverter<T> writes and reads those four
 * properties by hand and passes only the payload back to the serializer.
 */
using Newtonsoft.Json;
using System;
using dortelor.tech;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    [JsonObject]
    public class Document
    {
        [JsonProperty]
        public string _id;

        [JsonProperty]
        public string Type;

        public Document()
        {
            // GetType() is the runtime type, so a subclass such as DailyRewardState records its
            // own name rather than Document.
            Type = GetType().ToString();
            _id = Type;
        }

        public static string MakeID<T>() where T : Document
        {
            // Returns the same string that a default-constructed T sets as its _id, so callers can
            // build the id without an instance.
            return typeof(T).ToString();
        }
    }

    public class BaseDBDoc : Document
    {
        [JsonProperty]
        public string _rev;
    }

    public class DBDoc<T> : BaseDBDoc
    {
        [JsonProperty]
        public T Data;
    }

    public class Empty
    {
    };

    public class DBDocHeader : DBDoc<Empty> {};

    public class DBDocConverter<T> : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) {
                writer.WriteNull();
                return;
            }

            DBDoc<T> doc = (DBDoc<T>)value;

            writer.WriteStartObject();

            writer.WritePropertyName("_id");
            writer.WriteValue(doc._id);

            writer.WritePropertyName("Type");
            writer.WriteValue(doc.Type.ToString());

            writer.WritePropertyName("_rev");
            writer.WriteValue(doc._rev);

            //Important to serialise the data, or else you'll get infinite recursion
            writer.WritePropertyName("Data");
            serializer.Serialize(writer, doc.Data);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Starts from a fresh DBDoc<T>, whose constructor fills Type and _id with its own type
            // name. Those values survive only if the JSON lacks the matching properties.
            DBDoc<T> doc = new DBDoc<T>();

            //Implicit convention that we're inside an object
            while(reader.Read())
            {
                if(reader.TokenType == JsonToken.PropertyName)
                {
                    switch(reader.Value.ToString())
                    {
                        case "_id":
                            doc._id = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "Type":
                            doc.Type = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "_rev":
                            doc._rev = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "Data":
                            // Moves from the property name onto the value's first token, which is
                            // where serializer.Deserialize expects to start.
                            reader.Read();
                            doc.Data = serializer.Deserialize<T>(reader);
                            break;

                        default:
                            // On a property name, Skip passes over that property's whole value,
                            // including nested objects or arrays, so unknown properties leave no
                            // stray tokens for the loop.
                            reader.Skip();
                            break;
                    }
                }
                else if(reader.TokenType == JsonToken.EndObject)
                {
                    // Nested objects are consumed by the calls above, so the first EndObject seen
                    // here closes the document itself.
                    break;
                }
            }

            return doc;
        }

        /// <summary>
        /// Validates if the specified type can be converted
        /// </summary>
        /// <param name="objectType">
        /// Type of the object.
        /// </param>
        /// <returns>
        /// True if this instance can convert the specified object type; otherwise, false.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Matches DBDoc<T> and any type deriving from it, such as DBDocHeader when T is Empty.
            return typeof(DBDoc<T>).IsAssignableFrom(objectType);
        }
    }
}
