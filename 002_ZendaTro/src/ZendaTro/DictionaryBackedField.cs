/*
 * Stores Document objects in a two-level dictionary keyed first by the type's full name and then
 * by id. The singleton accessors use the type name as the id too, which matches the _id a Document
 * gets by default.
 */
using System.Collections.Generic;
using dortelor.tech;

namespace ZendaTro
{
    public static class DictionaryBackedField
    {
        public static T getValue<T>(Dictionary<string, Dictionary<string, object>> fields, string id, bool create = false) where T : Document
        {

            var subDict = fields.getOrCreate<string, Dictionary<string, object>>(typeof(T).ToString());
            // Returns null when the id is absent or the stored object is not a T.
            return subDict.get<string, object>(id, null) as T;
        }

        public static void setValue<T>(Dictionary<string, Dictionary<string, object>> fields, T value, string id) where T : Document
        {
            var subDict = fields.getOrCreate<string, Dictionary<string, object>>(typeof(T).ToString());
            subDict[id] = value;
        }

        public static T getSingletonValue<T>(Dictionary<string,Dictionary<string,object>> fields) where T : Document
        {
            return getValue<T>(fields, typeof(T).ToString());
        }
        
        public static void setSingletonValue<T>(Dictionary<string, Dictionary<string, object>> fields, T value) where T : Document
        {
            setValue<T>(fields, value, typeof(T).ToString()); 
        }
    }
}
