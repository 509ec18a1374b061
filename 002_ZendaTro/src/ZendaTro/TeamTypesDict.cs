/*
 * Dictionary keyed by TeamType with a generic value type, adding no members.
 */
using UnityEngine;
using Newtonsoft.Json;
using Mode = Newtonsoft.Json.MemberSerialization;

namespace ZendaTro
{
    public class TeamTypesDict<T> : System.Collections.Generic.Dictionary<TeamType, T>
    {
       
    }
}
