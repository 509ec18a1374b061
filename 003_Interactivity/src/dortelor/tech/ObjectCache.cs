using System;
using System.Collections.Generic;

namespace dortelor.tech
{
    /// <summary>
    /// Keeps loaded objects in memory by key, each with a count of the holders using it. Get and
    /// AddWithRef take a reference and Remove gives one back. An object nobody references stays
    /// cached until the cache holds more than its capacity; then the least recently used
    /// unreferenced objects are dropped and handed to the destroy callback.
    /// </summary>
    public class ObjectCache<K, V> where V : class
    {
        private class Entry
        {
            public V obj;
            public int refCount;
            public long lastUse;
        }

        private readonly int _capacity;
        private readonly Action<V> _onDestroy;
        private readonly Dictionary<K, Entry> _entries = new Dictionary<K, Entry>();
        private long _useCounter;

        public ObjectCache(int capacity, Action<V> onDestroy)
        {
            _capacity = capacity;
            _onDestroy = onDestroy;
        }

        public bool Contains(K key)
        {
            return _entries.ContainsKey(key);
        }

        /// <summary>
        /// Returns null when the key is not cached; otherwise the caller holds a reference.
        /// </summary>
        public V Get(K key)
        {
            Entry entry;
            if (_entries.TryGetValue(key, out entry))
            {
                entry.refCount++;
                entry.lastUse = ++_useCounter;
                return entry.obj;
            }
            return null;
        }

        /// <summary>
        /// Caches the object without a reference, unless the key is cached already.
        /// </summary>
        public void Add(K key, V obj)
        {
            if (!_entries.ContainsKey(key))
            {
                _entries.Add(key, new Entry { obj = obj, refCount = 0, lastUse = ++_useCounter });
                Trim();
            }
        }

        public void AddWithRef(K key, V obj)
        {
            Entry entry;
            if (!_entries.TryGetValue(key, out entry))
            {
                entry = new Entry { obj = obj };
                _entries.Add(key, entry);
            }
            entry.refCount++;
            entry.lastUse = ++_useCounter;
            Trim();
        }

        /// <summary>
        /// Gives back one reference; the object stays cached.
        /// </summary>
        public void Remove(K key)
        {
            Entry entry;
            if (_entries.TryGetValue(key, out entry) && entry.refCount > 0)
            {
                entry.refCount--;
                Trim();
            }
        }

        /// <summary>
        /// Drops the object whatever its references and destroys it.
        /// </summary>
        public void ForceRemove(K key)
        {
            Entry entry;
            if (_entries.TryGetValue(key, out entry))
            {
                _entries.Remove(key);
                Destroy(entry.obj);
            }
        }

        /// <summary>
        /// Drops and destroys the least recently used unreferenced object for which match returns
        /// true. Returns false when there is none.
        /// </summary>
        public bool FindAndRemoveObject(object searchData, Func<object, V, bool> match)
        {
            K found = default(K);
            Entry foundEntry = null;
            foreach (KeyValuePair<K, Entry> kvp in _entries)
            {
                if (kvp.Value.refCount == 0 && match(searchData, kvp.Value.obj))
                {
                    if (foundEntry == null || kvp.Value.lastUse < foundEntry.lastUse)
                    {
                        found = kvp.Key;
                        foundEntry = kvp.Value;
                    }
                }
            }

            if (foundEntry != null)
            {
                _entries.Remove(found);
                Destroy(foundEntry.obj);
                return true;
            }
            return false;
        }

        private void Trim()
        {
            while (_entries.Count > _capacity)
            {
                if (!FindAndRemoveObject(null, (data, obj) => true))
                {
                    break;
                }
            }
        }

        private void Destroy(V obj)
        {
            if (_onDestroy != null && obj != null)
            {
                _onDestroy(obj);
            }
        }
    }
}
