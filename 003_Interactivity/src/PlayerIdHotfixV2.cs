using UnityEngine;

using ZendaTro;

/// <summary>
/// Declares an internal class with no members.
/// </summary>
internal class PlayerIdHotfixV2
{
    
}
