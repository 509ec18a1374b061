using UnityEngine;


/// <summary>
/// Declares a read-only flag telling whether a behaviour is the singleton object.
/// </summary>
interface ISingletonMonoBehaviour
{
  bool isSingletonObject { get; }
}
