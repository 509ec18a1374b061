using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace ZendaTro
{
    /// <summary>
    /// Helpers for the hand-written ReadJson methods of the tuning types. Each helper may be called
    /// with the reader on the property name (or before the value), and first moves onto the value;
    /// called with the reader already on a value (an array item), it reads that value. It returns
    /// with the reader on the last token of the value.
    /// </summary>
    public static class JsonDeserializer
    {
        /// <summary>
        /// Reads one value of the type being built; the reader is positioned as for the helpers.
        /// </summary>
        public delegate object InstantiateMethod(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);

        public static void MoveToValue(JsonReader reader)
        {
            if (reader.TokenType == JsonToken.None || reader.TokenType == JsonToken.PropertyName)
            {
                reader.Read();
            }
            while (reader.TokenType == JsonToken.Comment)
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Converts a JSON scalar (or an object key, or the reader's current token) to T: enums by
        /// name or number, other types through Convert.
        /// </summary>
        public static T ConvertValue<T>(object value)
        {
            if (value is JsonReader reader)
            {
                value = reader.Value;
            }
            if (value == null)
            {
                return default(T);
            }
            Type type = typeof(T);
            if (value is T)
            {
                return (T)value;
            }
            if (type.IsEnum)
            {
                string name = value as string;
                if (name != null)
                {
                    return (T)Enum.Parse(type, name);
                }
                return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return (T)Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        public static T DeserializeValue<T>(JsonReader reader)
        {
            MoveToValue(reader);
            return ConvertValue<T>(reader.Value);
        }

        static T ReadItem<T>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return default(T);
            }
            if (im != null)
            {
                return (T)im(reader, typeof(T), null, serializer);
            }
            if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
            {
                return serializer.Deserialize<T>(reader);
            }
            return ConvertValue<T>(reader.Value);
        }

        public static List<T> DeserializeList<T>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null)
        {
            return DeserializeListType<List<T>, T>(reader, objectType, existingValue, serializer, im);
        }

        public static L DeserializeListType<L, T>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null)
            where L : ICollection<T>, new()
        {
            MoveToValue(reader);
            if (reader.TokenType == JsonToken.Null)
            {
                return default(L);
            }
            L list = new L();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    break;
                }
                if (reader.TokenType == JsonToken.Comment)
                {
                    continue;
                }
                list.Add(ReadItem<T>(reader, objectType, existingValue, serializer, im));
            }
            return list;
        }

        public static D DeserializeDictionaryType<D, K, V>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null)
            where D : IDictionary<K, V>, new()
        {
            MoveToValue(reader);
            if (reader.TokenType == JsonToken.Null)
            {
                return default(D);
            }
            D dict = new D();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
                if (reader.TokenType != JsonToken.PropertyName)
                {
                    continue;
                }
                K key = ConvertValue<K>(reader.Value);
                if (im != null)
                {
                    // The value reader starts on the key, as a ReadJson called from a switch does.
                    dict[key] = (V)im(reader, typeof(V), null, serializer);
                }
                else
                {
                    reader.Read();
                    dict[key] = ReadItem<V>(reader, objectType, existingValue, serializer, null);
                }
            }
            return dict;
        }
    }
}
