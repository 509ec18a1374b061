/*
 * Wraps a serialized list of player identifier strings, started empty so a newly built lineup
 * holds an empty list rather than null.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerLineup
    {       
        [JsonProperty]
        public System.Collections.Generic.List<string> players { get; internal set; }
        public PlayerLineup()
        {
            players = new System.Collections.Generic.List<string>();
        }
    }
}
