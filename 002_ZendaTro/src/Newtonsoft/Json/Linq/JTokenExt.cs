/*
 * Adds JToken lookups that turn a NullReferenceException during indexing into null or a supplied
 * default; any other exception, such as a failed cast, still propagates.
 */
using Newtonsoft.Json.Linq;

/// <summary>
/// Get non-key throwing extensions
/// </summary>

namespace Newtonsoft.Json.Linq
{
    public static class JTokenExt
    {
        public static JToken get(this JToken d, string k)
        {
            try
            {
                return d[k];
            }
            catch (System.NullReferenceException)
            {
                return null;
            }
        }

        public static T get<T>(this JToken d, string k, T defaultValue)
        {
            try
            {
                // For a missing key the indexer yields null, and reading .Value on it throws
                // NullReferenceException, which sends control to the default branch.
                return (T)((JValue)d[k]).Value;
            }
            catch (System.NullReferenceException)
            {
                return (T)new JValue(defaultValue).Value;
            }
        }
    }
}
