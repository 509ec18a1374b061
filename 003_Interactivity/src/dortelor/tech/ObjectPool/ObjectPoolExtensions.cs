using UnityEngine;

namespace dortelor.tech.ObjectPool
{
    /// <summary>
    /// Spawn and Recycle called on the prefab or the pooled object itself.
    /// </summary>
    public static class ObjectPoolExtensions
    {
        public static T Spawn<T>(this T prefab) where T : Component
        {
            return ObjectPool.Spawn(prefab);
        }

        public static void Recycle<T>(this T obj) where T : Component
        {
            ObjectPool.Recycle(obj);
        }
    }
}
