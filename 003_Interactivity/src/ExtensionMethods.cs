using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups in the object hierarchy used across the screens.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// The direct children, in sibling order, as a list that stays valid while they are reparented.
    /// </summary>
    public static List<Transform> GetChildren(this Transform transform)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            children.Add(transform.GetChild(i));
        }
        return children;
    }

    /// <summary>
    /// First descendant with this exact name, depth first; unlike Transform.Find the name is no
    /// path. Null when there is none.
    /// </summary>
    public static Transform FindChildOnlyByName(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildOnlyByName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// First descendant with this name (or relative path), depth first; null when there is none.
    /// </summary>
    public static Transform FindChildByName(this Transform transform, string name)
    {
        Transform found = transform.Find(name);
        if (found != null)
        {
            return found;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            found = FindChildByName(transform.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static Transform FindChildByName(this GameObject gameObject, string name)
    {
        return FindChildByName(gameObject.transform, name);
    }

    /// <summary>
    /// Nearest descendant with this name, level by level; null when there is none.
    /// </summary>
    public static Transform FindChildBreathFirstSearch(this Transform transform, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            for (int i = 0; i < current.childCount; i++)
            {
                Transform child = current.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>
    /// The component of type T on this object or the nearest descendant, level by level, including
    /// inactive ones; null when there is none.
    /// </summary>
    public static T GetComponentInChildrenRecursive<T>(this Transform transform) where T : Component
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            T component = current.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
            for (int i = 0; i < current.childCount; i++)
            {
                queue.Enqueue(current.GetChild(i));
            }
        }
        return null;
    }
}
