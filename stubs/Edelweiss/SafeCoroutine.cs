// Stand-in for Edelweiss Safe Coroutines' SafeCoroutine (namespace Edelweiss.Coroutine): a coroutine run on
// an engine coroutine that catches its exceptions (nested routines' too), knows its state and tells
// subscribers each change.
// Yielding it in another coroutine waits until it has finished, stopped or thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.Coroutine
{
    public delegate void SafeCoroutineStateChangeHandler(SafeCoroutine coroutine, SafeCoroutineState newState);

    public class SafeCoroutineStateChangeNotifier
    {
        event SafeCoroutineStateChangeHandler stateChanged;

        public void Subscribe(SafeCoroutineStateChangeHandler handler)
        {
            stateChanged += handler;
        }

        public void Unsubscribe(SafeCoroutineStateChangeHandler handler)
        {
            stateChanged -= handler;
        }

        internal void Notify(SafeCoroutine coroutine, SafeCoroutineState newState)
        {
            if (stateChanged != null)
            {
                stateChanged(coroutine, newState);
            }
        }
    }

    public class SafeCoroutine : CustomYieldInstruction
    {
        readonly IEnumerator routine;
        readonly MonoBehaviour owner;
        UnityEngine.Coroutine engineCoroutine;

        internal SafeCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            this.StateChangeNotifier = new SafeCoroutineStateChangeNotifier();
        }

        public SafeCoroutineState State { get; private set; }

        public SafeCoroutineStateChangeNotifier StateChangeNotifier { get; private set; }

        public override bool keepWaiting
        {
            get { return State == SafeCoroutineState.Created || State == SafeCoroutineState.Running || State == SafeCoroutineState.Paused; }
        }

        /// <summary>Ends the coroutine where it waits; it does not run again.</summary>
        public void Stop()
        {
            if (!keepWaiting)
            {
                return;
            }
            if (engineCoroutine != null && owner != null)
            {
                owner.StopCoroutine(engineCoroutine);
            }
            SetState(SafeCoroutineState.Stopped);
        }

        internal void Start()
        {
            engineCoroutine = owner.StartCoroutine(Run());
        }

        // Nested routines are stepped here too, so that their exceptions are caught as well.
        IEnumerator Run()
        {
            Stack<IEnumerator> routines = new Stack<IEnumerator>();
            routines.Push(routine);
            SetState(SafeCoroutineState.Running);
            while (State == SafeCoroutineState.Running)
            {
                IEnumerator top = routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    SetState(SafeCoroutineState.ThrewException);
                    yield break;
                }
                if (!more)
                {
                    routines.Pop();
                    if (routines.Count == 0)
                    {
                        SetState(SafeCoroutineState.Finished);
                        yield break;
                    }
                    continue;
                }
                IEnumerator nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    routines.Push(nested);
                    continue;
                }
                yield return top.Current;
            }
        }

        void SetState(SafeCoroutineState newState)
        {
            State = newState;
            StateChangeNotifier.Notify(this, newState);
        }
    }

    public static class SafeCoroutineExtensions
    {
        /// <summary>Starts the routine on the behaviour; its first step runs now, as with StartCoroutine.</summary>
        public static SafeCoroutine StartSafeCoroutine(this MonoBehaviour behaviour, IEnumerator routine)
        {
            SafeCoroutine coroutine = new SafeCoroutine(behaviour, routine);
            coroutine.Start();
            return coroutine;
        }
    }
}
