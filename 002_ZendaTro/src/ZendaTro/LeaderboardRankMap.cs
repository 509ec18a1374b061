using System.Linq;

using Newtonsoft.Json;

using Newtonsoft.Json;
using ZendaTro;

namespace ZendaTro
{
    /// <summary>
    /// DO NOT CHANGE: This object is sent from the BackEnd and must exactly match what is defined on the BackEnd for proper deserialization
    /// </summary>
    public class LeaderboardRankMap
    {
        /// <summary>
        /// Both maps are keyed by rank, so iteration gives rows in ascending rank order; near holds
        /// the rows around the requesting player.
        /// </summary>
        public dortelor.tech.hhSortedDictionary<int, LeaderboardRowData> top = new dortelor.tech.hhSortedDictionary<int, LeaderboardRowData>() ;
        public dortelor.tech.hhSortedDictionary<int, LeaderboardRowData> near = new dortelor.tech.hhSortedDictionary<int, LeaderboardRowData>();

        public int leaderboard_size;
        public int request_size_near;
        public int request_size_top;
    }

}
