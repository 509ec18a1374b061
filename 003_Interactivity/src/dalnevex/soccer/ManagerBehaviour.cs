/*
 * Keeps one persistent behaviour that owns four manager singletons and forwards Unity's Start,
 * Update, FixedUpdate, LateUpdate and pause callbacks to them in list order. Only the first
 * instance to Boot becomes Instance and fills the list. On RebootEvent it tears every manager down
 * and rebuilds fresh ones; on quit or destroy it terminates them and clears itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dalnevex.soccer
{
    public class ManagerBehaviour : MonoBehaviour
    {
        private static ManagerBehaviour _instance = null;
        public static ManagerBehaviour Instance
        {
            get { return _instance; }
            private set { }
        }

        public static bool Initialized
        {
            get { return _instance != null; }
            private set { }
        }

        private List<IManager> _managers = new List<IManager>();

        void Awake()
        {
            // Keeps this GameObject, and every component on it, across scene loads.
            DontDestroyOnLoad(this.gameObject);

            Boot();
        }

        void Boot()
        {
            _managers.Clear();

            // A second ManagerBehaviour finds _instance already set and keeps an empty list, so it
            // forwards no callbacks.
            if (_instance == null)
            {
                _instance = this;
                // Reading Instance creates and initializes each manager in this order, which is
                // also the order every forwarded callback uses.
                _managers.Add(Manager<GameMessageManager>.Instance);
                _managers.Add(Manager<GameStateManager>.Instance);
                _managers.Add(Manager<ThirdPartyManager>.Instance);
                _managers.Add(Manager<SmokeTestManager>.Instance);
            }
        }

        private List<EventManager.EventListenerHandle> listeners = new List<EventManager.EventListenerHandle>();

        void OnEnable()
        {
            listeners.Add(EventManager.AddListener<RebootEvent>(OnRebootEvent));
        }

        void OnDisable()
        {
            foreach (var e in listeners)
            {
                e.Remove();
            }
        }

        private bool _started = false;

        void Start()
        {
            _started = true;
            foreach (var manager in _managers)
                manager.OnStart();
        }

        void Update()
        {
            foreach (var manager in _managers)
                manager.Update();
        }

        void FixedUpdate()
        {
            foreach (var manager in _managers)
                manager.FixedUpdate();
        }

        void LateUpdate()
        {
            foreach (var manager in _managers)
                manager.LateUpdate();
        }

        public void ReceivedMemoryWarning(string message)
        {
            Debug.Log("Memory Manager RECEIVED LOW MEMORY WARNING!");
        }

        void OnApplicationPause(Boolean enteringPause)
        {
            foreach (var manager in _managers)
                manager.OnApplicationPause(enteringPause);
        }

        private void OnRebootEvent(RebootEvent evt, System.Object target)
        {
            // Only the active instance reboots the managers.
            if (_instance != this)
                return;

            foreach (var manager in _managers)
            {
                manager.OnDestroy();
                // Terminate clears each Manager<T> singleton, so Boot below constructs new
                // objects.
                manager.Terminate();
            }
            // Cleared so Boot passes its null check and registers this instance again.
            _instance = null;

            Boot();

            // OnStart is replayed only if Start has already run; otherwise Start calls it later.
            if (_started)
            {
                foreach (var manager in _managers)
                    manager.OnStart();
            }
        }

        void OnApplicationQuit()
        {
            foreach (IManager manager in _managers)
            {
                manager.OnApplicationQuit();
                manager.Terminate();
            }

            Terminate();
        }

        void OnDestroy()
        {
            foreach (IManager manager in _managers)
            {
                manager.OnDestroy();
                manager.Terminate();
            }

            Terminate();
        }

        void Terminate()
        {
            _managers.Clear();
            _instance = null;
        }
    }
}
