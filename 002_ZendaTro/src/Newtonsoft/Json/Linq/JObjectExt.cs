/*
 * Adds ContainsKey to JObject by calling it through JObject's IDictionary<string, JToken>
 * interface.
 */
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
    public static class JObjectExt
    {
        public static bool ContainsKey(this JObject d, string k)
        {
            return ((IDictionary<string, JToken>)d).ContainsKey(k );
        }
    }
}
