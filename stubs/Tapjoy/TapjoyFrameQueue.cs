// Part of the Tapjoy stand-in: a hidden object, kept across scene loads, that delivers the plugin's answers
// one a frame during the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class TapjoyFrameQueue : MonoBehaviour
{
    static TapjoyFrameQueue instance;
    static readonly Queue<Action> pending = new Queue<Action>();

    internal static void Enqueue(Action action)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("TapjoyUnity");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<TapjoyFrameQueue>();
        }
        pending.Enqueue(action);
    }

    void Update()
    {
        if (pending.Count > 0)
        {
            pending.Dequeue()();
        }
    }
}
