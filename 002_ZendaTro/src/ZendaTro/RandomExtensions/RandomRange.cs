/*
 * Holds an inclusive range that is read from a JSON array, taking its first element as Min and its
 * last as Max.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro.RandomExtensions
{
    /// <summary>
    /// An inclusive range, written as a JSON array [min, max].
    /// </summary>
    public class RandomRange<T>
    {
        public T Min;
        public T Max;

        public static RandomRange<T> ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<T> values = JsonDeserializer.DeserializeList<T>(reader, objectType, existingValue, serializer, null);
            // A null list from the reader gives a null range.
            if (values == null)
            {
                return null;
            }
            // Middle elements are ignored, so [3, 5, 9] gives Min 3 and Max 9, and [4] gives Min
            // and Max both 4.
            return new RandomRange<T> { Min = values[0], Max = values[values.Count - 1] };
        }
    }
}
