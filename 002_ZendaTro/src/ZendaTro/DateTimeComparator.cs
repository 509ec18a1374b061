using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    /// <summary>
    /// Compares a start time of the client's state with the server's: they must be the same time.
    /// </summary>
    public static class DateTimeComparator
    {
        public static bool Compare(ApiParams apiParams, JObject clientObj, JObject serverObj, TransformApi.CompareResult results)
        {
            if (clientObj == null && serverObj == null) { return true; }
            long clientTicks = clientObj.ToObject<SportsTimeTicks>();
            long serverTicks = serverObj.ToObject<SportsTimeTicks>();
            if (clientTicks != serverTicks)
            {
                results.failDescription = string.Format("Client start time {0} differs from server start time {1}", clientTicks, serverTicks);
                return false;
            }
            return true;
        }
    }
}
