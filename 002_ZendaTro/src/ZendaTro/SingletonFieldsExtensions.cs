using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// The documents of a game state are kept by type name, one per type (DictionaryBackedField):
    /// the inner dictionary holds the single document under the same key.
    /// </summary>
    public static class SingletonFieldsExtensions
    {
        public static T getSingletonValue<T>(this Dictionary<string, Dictionary<string, object>> fields) where T : Document
        {
            return DictionaryBackedField.getSingletonValue<T>(fields);
        }

        /// <summary>
        /// Setting null keeps the type's entry with no document, so a transform that drops a
        /// document still sends its entry.
        /// </summary>
        public static void setSingletonValue<T>(this Dictionary<string, Dictionary<string, object>> fields, T value) where T : Document
        {
            DictionaryBackedField.setSingletonValue<T>(fields, value);
        }
    }
}
