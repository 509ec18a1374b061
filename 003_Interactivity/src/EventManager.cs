using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game-wide event bus. Listeners are kept per event type; Raise calls the listeners of the
/// event's own type and then those of each base type up to BaseEvent, in the order they were added.
/// </summary>
public class EventManager
{
    /// <summary>
    /// Base of every event; an event carries only the fields its own type declares.
    /// </summary>
    public class BaseEvent
    {
    }

    public delegate void EventDelegate<T>(T e, object target) where T : BaseEvent;

    /// <summary>
    /// Returned by AddListener so the caller can remove exactly that listener later.
    /// </summary>
    public class EventListenerHandle
    {
        private readonly Type _type;
        private readonly Delegate _listener;

        public EventListenerHandle(Type type, Delegate listener)
        {
            _type = type;
            _listener = listener;
        }

        public void Remove()
        {
            EventManager.RemoveListener(_type, _listener);
        }
    }

    private class Entry
    {
        public Delegate listener;
        public Action<BaseEvent, object> invoke;
    }

    private static readonly Dictionary<Type, List<Entry>> _listeners = new Dictionary<Type, List<Entry>>();

    public static EventListenerHandle AddListener<T>(EventDelegate<T> listener) where T : BaseEvent
    {
        List<Entry> list;
        if (!_listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Entry>();
            _listeners[typeof(T)] = list;
        }
        list.Add(new Entry() { listener = listener, invoke = (e, target) => listener((T)e, target) });
        return new EventListenerHandle(typeof(T), listener);
    }

    public static void RemoveListener<T>(EventDelegate<T> listener) where T : BaseEvent
    {
        RemoveListener(typeof(T), listener);
    }

    /// <summary>
    /// Removes the first registration equal to the listener (same target and method).
    /// </summary>
    private static void RemoveListener(Type type, Delegate listener)
    {
        List<Entry> list;
        if (_listeners.TryGetValue(type, out list))
        {
            int index = list.FindIndex(entry => entry.listener.Equals(listener));
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }
    }

    public static void Raise<T>(T e, object target = null) where T : BaseEvent
    {
        Raise((BaseEvent)e, target);
    }

    public static void Raise(BaseEvent e, object target = null)
    {
        for (Type type = e.GetType(); type != null && typeof(BaseEvent).IsAssignableFrom(type); type = type.BaseType)
        {
            List<Entry> list;
            if (_listeners.TryGetValue(type, out list))
            {
                // A copy, so listeners may add or remove listeners while being called.
                foreach (Entry entry in list.ToArray())
                {
                    entry.invoke(e, target);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that ends once an event of type T is raised and the handler (if any) returns true
    /// for it, or once cancel (if any) returns true.
    /// </summary>
    public static IEnumerator WaitForEvent<T>(Func<bool> cancel = null, Func<T, object, bool> handler = null) where T : BaseEvent
    {
        bool done = false;
        EventDelegate<T> listener = (e, target) =>
        {
            if (!done && (handler == null || handler(e, target)))
            {
                done = true;
            }
        };

        AddListener<T>(listener);
        while (!done && (cancel == null || !cancel()))
        {
            yield return null;
        }
        RemoveListener<T>(listener);
    }
}
