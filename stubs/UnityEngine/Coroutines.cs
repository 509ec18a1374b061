// Stand-in for the Unity engine: coroutines and the things a coroutine waits on. Engine.cs runs them.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, AsyncOperation here offers only isDone, with no progress, and
    /// CustomYieldInstruction is not itself an IEnumerator.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool finished, stopped;
        internal object current;
        internal Coroutine waitFor;
        internal float resumeAt;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitForFixedUpdate { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation
    {
        internal bool done;
        public bool isDone { get { return done; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }
}
