using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace dortelor.tech.ObjectPool
{
    /// Main class to call for pooling and recycling
    public class ObjectPool : MonoBehaviour
    {
        public class LifetimeRules
        {
            public int poolSize; ///how large the pool of this prefab should be
            public ObjectPool.PrefabOnCreateFn prefabOnCreate; ///callback when an item is pool'ed for the first time
            public ObjectPool.PrefabOnSpawnFn prefabOnSpawn; ///callback when an item is spawned
            public ObjectPool.PrefabOnRecycleFn prefabOnRecycle; ///callback when an item is recycled
            public bool spawnAsActive; ///should the item be activated or deactivated when spawned
            public bool poolAsActive; ///should the item be activated or deactivated when it is added to the pool
            /// <summary>
            /// CreatePool replaces any value set here with a new pool container.
            /// </summary>
            public Transform parent; ///what should be the parent of the item in the pool
        }

        private static ObjectPool _instance; ///singleton instance
        public static bool IsRebooting { get; set; }

        // Holds the available pooled instances of each prefab
        private Dictionary<Component, Stack<Component>> objectLookup = new Dictionary<Component, Stack<Component>>();
        // Used to find a prefab based on its spawned instance
        private Dictionary<Component, Component> prefabLookup = new Dictionary<Component, Component>();
        // Used to hold different lifetime rulesets
        private Dictionary<Component, LifetimeRules> prefabLifetimeRules = new Dictionary<Component, LifetimeRules>();

        public static void Clear()
        {
            foreach (var components in instance.objectLookup)
            {
                foreach (var poolItem in components.Value)
                {
                    Destroy(poolItem.gameObject);
                }
                components.Value.Clear();

                Destroy(components.Key.gameObject);
            }
            instance.objectLookup.Clear();

            foreach (var items in instance.prefabLookup)
            {
                Destroy(items.Value.gameObject);
                Destroy(items.Key.gameObject);
            }
            instance.prefabLookup.Clear();

            instance.prefabLifetimeRules.Clear();
        }

        public static void DestroyPool<T>(T prefab) where T : Component
        {
            Stack<Component> pool;
            // A prefab without a pool is left untouched.
            instance.objectLookup.TryGetValue(prefab, out pool);
            if (pool != null)
            {
                foreach (var poolItem in pool)
                {
                    Destroy(poolItem.gameObject);
                }
                pool.Clear();
                instance.objectLookup.Remove(prefab);
                instance.prefabLifetimeRules.Remove(prefab);

                // ToArray takes a snapshot of the matches first, because the loop removes entries
                // from prefabLookup.
                var spawninstances = instance.prefabLookup.Where(f => f.Value == prefab).ToArray();
                foreach (var item in spawninstances)
                {
                    Destroy(item.Value.gameObject);
                    Destroy(item.Key.gameObject);
                    instance.prefabLookup.Remove(item.Key); 
                }

                Destroy(prefab.gameObject);
                Destroy(prefab);
            }
        }

        public static void CreatePool<T>(T prefab, LifetimeRules rules) where T : Component
        {
            // A second call for the same prefab is ignored, including its rules.
            if (!instance.objectLookup.ContainsKey(prefab))
            {
                // Initialise a pool of these items in the pools databases
                instance.objectLookup.Add(prefab, new Stack<Component>());
                // Rules are added before copies are made because SpawnForPool reads them by
                // prefab.
                instance.prefabLifetimeRules.Add(prefab, rules);
                string poolName = "Pool_" + prefab.name;

                rules.parent = new GameObject(poolName).transform;
                rules.parent.parent = instance.transform;   ///make the parent to be this object as well

                for (int i = 0; i < rules.poolSize; ++i)
                {
                    Profile.StartProfile(poolName);
                    SpawnForPool(prefab, rules.parent);     ///Spawn in the pool of items
                    Profile.EndProfile();
                }
            }
        }

        public static void ExpandPool<T>(T prefab, int expandAmount) where T : Component
        {
            // Prefabs without a pool are ignored; new copies follow the rules given at creation.
            if (instance.objectLookup.ContainsKey(prefab))
            {
                string expandName = "ExpandPool_" + prefab.name;
                for (int i = 0; i < expandAmount; ++i)
                {
                    LifetimeRules rules = instance.prefabLifetimeRules[prefab];

                    Profile.StartProfile(expandName);
                    SpawnForPool(prefab, rules.parent);     ///Spawn in the pool of items
                    Profile.EndProfile();
                }
            }
        }

        /// <summary>
        /// Yields once per copy, so a pool of 30 takes 30 frames. The pool is registered on the
        /// first step, so Spawn can find it short while filling.
        /// </summary>
        public static IEnumerator CreatePoolAsync<T>(T prefab, LifetimeRules rules) where T : Component
        {
            if (!instance.objectLookup.ContainsKey(prefab))
            {
                // Initialise a pool of these items in the pools databases
                instance.objectLookup.Add(prefab, new Stack<Component>());
                instance.prefabLifetimeRules.Add(prefab, rules);
                string poolName = "Pool_" + prefab.name;

                rules.parent = new GameObject(poolName).transform;
                rules.parent.parent = instance.transform;   ///make the parent to be this object as well

                for (int i = 0; i < rules.poolSize; ++i)
                {
                    Profile.StartProfile(poolName);
                    SpawnForPool(prefab, rules.parent);     ///Spawn in the pool of items
                    Profile.EndProfile();
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Popped entries that do not cast to T are dropped from the pool. An empty pool does not
        /// grow; this returns null. A prefab without a pool is only instantiated, is not tracked,
        /// and Recycle will reject it.
        /// </summary>
        public static T Spawn<T>(T prefab) where T : Component
        {
            if (instance.objectLookup.ContainsKey(prefab))
            {
                // The object that will be spawned
                T spawnObject = null;
                Stack<Component> pool = instance.objectLookup[prefab];
                // Check our pool space before spawning
                if (pool.Count > 0)
                {
                    // Find a valid object type, or break if the pool is empty
                    while (spawnObject == null && pool.Count > 0)
                    {
                        spawnObject = pool.Pop() as T;
                    }

                    // If our object is still null after searching the pool we haven't found a working object type, break.
                    if (spawnObject != null)
                    {
                        // Call the on spawn method.
                        if (instance.prefabLifetimeRules[prefab].prefabOnSpawn != null)
                        {
                            // The spawn callback runs before activation, so it sees the copy still
                            // in its pooled active state.
                            instance.prefabLifetimeRules[prefab].prefabOnSpawn(spawnObject);
                        }
                        // Spawn this object
                        spawnObject.gameObject.SetActive(instance.prefabLifetimeRules[prefab].spawnAsActive);

                        // Hook up lookups so we can track the object
                        instance.prefabLookup.Add(spawnObject, prefab);

                        // Pass the object back!
                        return spawnObject;
                    }
                }
                Debug.Assert( false, "Pool out of items. " + prefab.name );
                return null;
            }
            else
            {
                // Pass the object back!
                T spawnObject = Instantiate(prefab);
                return spawnObject;
            }
        }

        public static T SpawnForPool<T>(T prefab, Transform parent) where T : Component
        {
            if (!instance.objectLookup.ContainsKey(prefab))
            {
                instance.objectLookup.Add(prefab, new Stack<Component>());
            }
            // Rules must already be registered for this prefab, or this lookup throws
            // KeyNotFoundException.
            LifetimeRules rules = instance.prefabLifetimeRules[prefab];
            // The prefab is left active so that copies are instantiated active and the create
            // callback runs on an active object.
            prefab.gameObject.SetActive( true );
            T spawnObject = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            spawnObject.transform.SetParent(rules.parent);
            // The index is the container's child count after parenting, so with three children
            // already present this copy becomes "(PoolItem4)".
            spawnObject.name = prefab.name + "(PoolItem" + rules.parent.childCount + ")";

            if (rules.prefabOnCreate != null)
            {
                rules.prefabOnCreate(spawnObject);
            }

            // Now we can set active after the prefab created call
            spawnObject.gameObject.SetActive(instance.prefabLifetimeRules[prefab].poolAsActive);
            instance.objectLookup[prefab].Push(spawnObject);

            return spawnObject;
        }

        /// <summary>
        /// Only copies handed out by Spawn are accepted. The recycle callback runs after
        /// reparenting and after the poolAsActive state is applied.
        /// </summary>
        public static void Recycle<T>(T obj) where T : Component
        {
            if (instance.prefabLookup.ContainsKey(obj))
            {
                // Store the parent object so we can check the rules
                Component parentObject = instance.prefabLookup[obj];
                // Put the object back in its stack
                instance.objectLookup[parentObject].Push(obj);
                // Remove it from our active instances lookup
                instance.prefabLookup.Remove(obj);

                LifetimeRules rules = instance.prefabLifetimeRules[parentObject];

                // Reset and hide
                obj.transform.SetParent(rules.parent);
                obj.gameObject.SetActive(instance.prefabLifetimeRules[parentObject].poolAsActive);

                if (rules.prefabOnRecycle != null)
                {
                    rules.prefabOnRecycle(obj);
                }
            }
            else
            {
                // While IsRebooting is set, unknown objects are ignored silently.
                if (!IsRebooting)
                {
                    Debug.Assert(false, "Object not in pool. " + obj.name +"\n");
                }
            }
        }

        public static void RecycleAll<T>(T prefabKey) where T : Component
        {
            // Create a temporary list of the instances for a certain prefab
            List<Component> instanceOfSameObject = new List<Component>();
            // Instances are collected first because Recycle removes them from prefabLookup.
            foreach (var pair in instance.prefabLookup)
            {
                if (prefabKey == pair.Value)
                {
                    instanceOfSameObject.Add(pair.Key);
                }
            }

            // Loop through and recycle them all!
            for (int i = 0; i < instanceOfSameObject.Count; ++i)
            {
                Recycle(instanceOfSameObject[i]);
            }
        }

        public static void RecycleAll()
        {
            List<Component> instanceOfSameObject = new List<Component>();
            foreach (var pair in instance.prefabLookup)
            {
                instanceOfSameObject.Add(pair.Key);
            }

            for (int i = 0; i < instanceOfSameObject.Count; ++i)
            {
                // Skips entries already recycled earlier in this loop, for example by a recycle
                // callback.
                if (instance.prefabLookup.ContainsKey(instanceOfSameObject[i]))
                {
                    Recycle(instanceOfSameObject[i]);
                }
            }
        }

        public static List<T> GetAllOfType<T>() where T : Component
        {
            List<T> result = new List<T>();
            GetAllOfType<T>(result);
            return result;
        }

        /// <summary>
        /// Appends only idle pooled copies whose prefab is a T; spawned copies are not included,
        /// and result is not cleared.
        /// </summary>
        public static void GetAllOfType<T>(List<T> result) where T : Component
        {
            List<Component> prefabs = instance.objectLookup.Keys.Where(p => p is T).ToList();
            if (prefabs.Count > 0)
            {
                foreach (Component obj in prefabs)
                {
                    if (instance.objectLookup[obj].Count > 0)
                    {
                        foreach (Component item in instance.objectLookup[obj])
                        {
                            result.Add(item as T);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts idle copies only; 0 for a prefab without a pool.
        /// </summary>
        public static int Count<T>(T prefab) where T : Component
        {
            if (instance.objectLookup.ContainsKey(prefab))
            {
                return instance.objectLookup[prefab].Count;
            }

            return 0;
        }

        public static bool Exists<T>(T prefab) where T : Component
        {
            return instance.objectLookup.ContainsKey(prefab);
        }

        /// <summary>
        /// True only for a copy that is currently spawned; prefabs themselves are not keys here.
        /// </summary>
        public static bool PrefabExists<T>(T prefab) where T : Component
        {
            return instance.prefabLookup.ContainsKey(prefab);
        }

        ///Return or create the singleton, instantiate the object we are going to pool items from and add the object as a child
        public static ObjectPool instance
        {
            // The pool object is created lazily on first use of any static member.
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                GameObject poolContainer = new GameObject("_ObjectPool", typeof(Canvas));
                poolContainer.GetComponent<Canvas>().enabled = false;
                poolContainer.transform.localPosition = Vector3.zero;
                _instance = poolContainer.AddComponent<ObjectPool>();
                poolContainer.SetActive(true);

                return _instance;
            }
        }

        /// the callback functions for different prefab events
        public delegate void PrefabOnCreateFn(Component go);
        public delegate void PrefabOnRecycleFn(Component go);
        public delegate void PrefabOnSpawnFn(Component go);

        private IEnumerator _InvokeDelegate(System.Action aAction, float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            aAction();
        }

        /// <summary>
        /// Runs the action after fDelay seconds of scaled time; it stops if this object is
        /// destroyed or deactivated first.
        /// </summary>
        public void InvokeDelegate(System.Action aAction, float fDelay)
        {
            StartCoroutine(_InvokeDelegate(aAction, fDelay));
        }
    }
}
