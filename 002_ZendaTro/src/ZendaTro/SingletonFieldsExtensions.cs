using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// The documents of a game state are kept by type name, one per type: the inner dictionary
    /// holds the single document under the same key.
    /// </summary>
    public static class SingletonFieldsExtensions
    {
        public static T getSingletonValue<T>(this Dictionary<string, Dictionary<string, object>> fields) where T : class
        {
            string key = typeof(T).ToString();
            Dictionary<string, object> entry;
            object value;
            if (fields.TryGetValue(key, out entry) && entry.TryGetValue(key, out value))
            {
                return value as T;
            }
            return null;
        }

        /// <summary>
        /// Setting null removes the document.
        /// </summary>
        public static void setSingletonValue<T>(this Dictionary<string, Dictionary<string, object>> fields, T value) where T : class
        {
            string key = typeof(T).ToString();
            if (value == null)
            {
                fields.Remove(key);
            }
            else
            {
                fields[key] = new Dictionary<string, object> { { key, value } };
            }
        }
    }
}
