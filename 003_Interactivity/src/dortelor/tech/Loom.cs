using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Runs work on the thread pool and hands actions back to the main thread. The queued actions
    /// are run by the Update of the Loom object, which RunAsync creates on first use (on the main
    /// thread).
    /// </summary>
    public class Loom : MonoBehaviour
    {
        private static Loom _current;
        private static readonly List<Action> _queued = new List<Action>();
        private readonly List<Action> _running = new List<Action>();

        private static void Initialize()
        {
            if (_current == null)
            {
                GameObject go = new GameObject("Loom");
                DontDestroyOnLoad(go);
                _current = go.AddComponent<Loom>();
            }
        }

        /// <summary>
        /// May be called from any thread; the action runs in a later Update on the main thread.
        /// </summary>
        public static void QueueOnMainThread(Action action)
        {
            lock (_queued)
            {
                _queued.Add(action);
            }
        }

        /// <summary>
        /// Call from the main thread; the action runs on a thread pool thread.
        /// </summary>
        public static void RunAsync(Action action)
        {
            Initialize();
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    QueueOnMainThread(() => Debug.LogException(e));
                }
            });
        }

        void OnDestroy()
        {
            if (_current == this)
            {
                _current = null;
            }
        }

        void Update()
        {
            lock (_queued)
            {
                _running.Clear();
                _running.AddRange(_queued);
                _queued.Clear();
            }
            foreach (Action action in _running)
            {
                action();
            }
        }
    }
}
