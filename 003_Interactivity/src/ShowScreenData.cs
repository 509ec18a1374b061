/*
 * Plain data object holding one Name string for Json.NET serialization.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// OptOut serializes every public member not marked JsonIgnore.
/// </summary>
[JsonObject(MemberSerialization.OptOut)]
public class ShowScreenData
{
    public string Name;
}
