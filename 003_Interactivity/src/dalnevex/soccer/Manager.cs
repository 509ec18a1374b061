/*
 * Gives each manager type a lazily created singleton: the first read of Instance constructs T and
 * calls Init, Terminate drops it so the next read builds a fresh one, and Initialized checks for a
 * live, ready instance without creating one. ManagerBehaviour drives these instances through
 * IManager.
 */
using Sky;

namespace dalnevex.soccer
{
    public interface IManager
    {
        void Init();
        void OnStart();
        void Update();
        void FixedUpdate();
        void LateUpdate();
        void OnApplicationQuit();
        void OnApplicationPause(bool enteringPause);
        void OnDestroy();
        void Terminate();
    }

    public class Manager<T> : IManager where T : Manager<T>, new()
    {
        protected static T _instance = null;
        
        public static T Instance
        {
            get
            {
                // _instance is assigned before Init runs, so reading Instance from inside Init
                // returns this object instead of constructing another.
                if (_instance == null)
                {
                    _instance = new T();
                    _instance.Init();
                }

                return _instance;
            }
        }

        public static bool Initialized
        {
            get { return (_instance != null && _instance.IsInitialized()); }
        }

        /// <summary>
        /// Subclasses can override this so that Initialized reports false until they are ready.
        /// </summary>
        protected virtual bool IsInitialized()
        {
            return true;
        }

        // interface methods:
        public virtual void Init() { }
        public virtual void OnStart() { }
        public virtual void FixedUpdate() { }
        public virtual void Update() { }
        public virtual void LateUpdate() { }
        public virtual void OnApplicationQuit() { }
        public virtual void OnApplicationPause(bool enteringPause) { }
        public virtual void OnDestroy() { }
        public void Terminate() { _instance = null; }
    }
}
