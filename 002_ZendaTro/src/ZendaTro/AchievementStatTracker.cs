/*
 * Keeps achievement counters in a nested JSON object, which is the only member opted into
 * serialization. Writers call GetStatContainer to walk a category path, creating any missing
 * levels, and then set or add to the stat key there. Readers walk the same path without creating
 * anything and return 0 as soon as a level is missing. When the path level has no key for the
 * stat, GetValueSum totals that stat across every nested category below the path.
 */
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class AchievementStatTracker : Document
    {
        [Newtonsoft.Json.JsonProperty]
        private JObject Stats = new JObject();

        public int GetValue(AchievementStat stat, params string[] path)
        {
            var node = (JToken) Stats;
            if (path != null)
            {
                foreach (var key in path)
                {
                    // A missing level ends the read rather than being created, so reads do not add
                    // nodes to Stats.
                    node = node.@get(key);
                    if (node == null)
                        return 0;
                }
            }
            return (int) node.@get(stat.ToString(), 0L);
        }

        private int Sum(string stat, JToken o)
        {
            int val = 0;

            // Example: for {a:{W:2}, b:{x:{W:3}}} and stat W, a gives 2 and the recursion through
            // b finds 3, so the result is 5. Children that are not objects are skipped.
            foreach (JProperty jp in o)
            {
                JToken obj = null;
                if (jp.Value is JObject)
                {
                    try
                    {
                        obj = jp.Value[stat];
                    }
                    catch (System.NullReferenceException)
                    {
                        obj = null;
                    }

                    if (obj is JValue)
                    {
                        val += obj.Value<int>();
                    }
                    else
                    {
                        // Reached when this child holds no plain value for the stat, so the search
                        // continues one level deeper.
                        val += Sum(stat, jp.Value);
                    }
                }
            }
            
            return val;
        }

        public int GetValueSum(AchievementStat stat, params string[] path)
        {
            var val = 0;
            var node = (JToken) Stats;
            // With a null path nothing is read and the result stays 0.
            if (path != null)
            {
                foreach (var key in path)
                {
                    node = node.@get(key);
                    if (node == null)
                        return 0;
                }

                // If the stat key is present but holds a non-value token, the result stays 0. Only
                // a missing key starts the deep sum.
                var obj = node.@get(stat.ToString());
                if (obj is JValue)
                {
                    val = obj.Value<int>();
                }
                else if (obj == null)
                {
                    var o = node as JObject;
                    val = Sum(stat.ToString(), o);
                }
            }

            return val;
        }

        private JToken GetStatContainer(params string[] path)
        {
            var obj = (JToken) Stats;
            if (path != null)
            {
                foreach (var key in path)
                {
                    var child = obj.@get(key);
                    if (child == null)
                    {
                        child = new JObject();
                        obj[key] = child;
                    }
                    obj = child;
                }
            }
            return obj;
        }

        public void SetStat(int value, AchievementStat stat, params string[] path)
        {
            var obj = GetStatContainer(path);

            string key = stat.ToString();
            obj[key] = value;
        }

        public void IncrementStat(int amount, AchievementStat stat, params string[] path)
        {
            var obj = GetStatContainer(path);

            var key = stat.ToString();
            // The new total is stored as a long, while GetValue and GetValueSum read it back as an
            // int.
            var val = (long) obj.@get(key, 0L);
            obj[key] = val + amount;
        }

    }
}
