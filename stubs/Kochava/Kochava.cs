// Stand-in for the Kochava SDK's Kochava component (install attribution): holds its settings, no network.
using UnityEngine;

public class Kochava : MonoBehaviour
{
    public static string kochavaAppId = string.Empty;

    public bool debugMode;
}
