/*
 * Clones a value through a JSON round trip, so the copy holds only what the shared writer and
 * reader settings carry across.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ZendaTro
{
    public static class DeepCopy
    {
        public static T Copy<T>(T data)
        {
            var serializedData = JsonConvert.SerializeObject(data, Formatting.None, SerializerSettings.WriterSettings);
            data = JsonConvert.DeserializeObject<T>(serializedData, SerializerSettings.ReaderSettings);

            return data;
        }
    }    
}
