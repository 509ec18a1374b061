using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaTro.RandomExtensions
{
    /// <summary>
    /// Parameters of a normal draw, written as a JSON array: [mean, sigma], or [offset, mean,
    /// sigma] where the offset is added to the draw (see RandomExtensions.Gaussian).
    /// </summary>
    public class GaussianParams : List<double>
    {
        public GaussianParams() { }

        public static GaussianParams ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeListType<GaussianParams, double>(reader, objectType, existingValue, serializer, null);
        }
    }
}
