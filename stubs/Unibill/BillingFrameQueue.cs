// Part of the Unibill stand-in: a hidden object, kept across scene loads, that runs the billing callbacks
// during the engine's frames, as a store's answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class BillingFrameQueue : MonoBehaviour
{
    static BillingFrameQueue instance;
    static readonly Queue<Action> pending = new Queue<Action>();

    internal static void Enqueue(Action action)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Unibiller");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<BillingFrameQueue>();
        }
        pending.Enqueue(action);
    }

    void Update()
    {
        int count = pending.Count;
        for (int i = 0; i < count; i++)
        {
            pending.Dequeue()();
        }
    }
}
