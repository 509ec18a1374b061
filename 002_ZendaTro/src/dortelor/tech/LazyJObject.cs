/*
 * Wraps a JObject and converts a field to T only on its first read, caching the result so later
 * reads skip the conversion.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace dortelor.tech
{
    // a version of JObject that allows us to access fields without depending on the DLL
    public class LazyJObject<T> where T : new()
    {

        private JObject _object;
        hhSortedDictionary<string, T> _cache = new hhSortedDictionary<string, T>();
        public LazyJObject(JObject obj)
        {
            _object = obj;
        }
        public T this[string id]
        {
            get
            {
                T val = default(T);
                if (!_cache.TryGetValue(id, out val))
                {
                    lock (_cache)
                    {
                        // double checked lock
                        if (!_cache.TryGetValue(id, out val))
                        {
                            // A missing id makes _object[id] null, so ToObject throws
                            // NullReferenceException; get catches this to return its default, and
                            // nothing is cached.
                            val = _object[id].ToObject<T>();
                            _cache[id] = val;
                        }
                    }

                }
                return val;
            }

        }

        public T get(string id, [System.Runtime.InteropServices.Optional] T defaultValue)
        {
            T val = defaultValue;
            try
            {
                val = this[id];
            }
            catch (System.NullReferenceException)
            {

            }
            return val;
        }

        public void Add(string key, T value)
        {
            lock (_cache)
            {
                // JObject.Add throws on a duplicate key before the cache is touched, and
                // FromObject requires a value that serializes to a JSON object.
                _object.Add(key, JObject.FromObject(value));
                _cache.Add(key, value);
            }
        }

    }

}
