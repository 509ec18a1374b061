/*
 * Wraps an existing dictionary by reference and exposes enumeration, lookup and copying, with no
 * public setter or Add. Failed lookups and duplicate adds are rethrown as exceptions that carry
 * the offending key and append it to the message. A debugger proxy type shows the entries as a
 * flat array when the wrapper is inspected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZendaTro
{
    /// <summary>
    /// Creates a wrapper around a dictionary so it can be returned as
    /// IEnumerable and enumerated but not modified.
    /// </summary>
    [DebuggerTypeProxy(typeof(ReadOnlyDictWrapperDebugView<,>))]
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    [ComVisible(false)]
    public class ReadOnlyDictWrapper<TKey, TVal> : IEnumerable, IEnumerable<KeyValuePair<TKey, TVal>>
    {
        /// <summary>
        /// Held by reference, not copied, so changes made through the original dictionary show up
        /// here.
        /// </summary>
        IDictionary<TKey, TVal> collection;

        public ReadOnlyDictWrapper(IDictionary<TKey, TVal> dic)
        {
            if (dic == null)
            {
                throw new ArgumentNullException("dictionaryToWrap");
            }

            this.collection = dic;
        }

        #region IEnumerable

        /// <summary>
        /// Both GetEnumerator forms hand out the wrapped dictionary's own enumerator and are
        /// implemented explicitly, so they are reached through the interfaces and foreach.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TVal>> IEnumerable<KeyValuePair<TKey, TVal>>.GetEnumerator()
        {
            return this.collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.collection.GetEnumerator();
        }

        public TVal this[TKey key]
        {
            get
            {
                try
                {
                    return this.collection[key];
                }
                catch (KeyNotFoundException ex)
                {
                    // Keeps the original message with the key appended, e.g. a missing key 42
                    // gives "...: '42'", and passes on the caught exception's InnerException.
                    throw new BetterKeyNotFoundException<TKey>(key, ex.Message + ": '" + key.ToString() + "'", ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Internal, so only this assembly can add entries; a duplicate key surfaces as
        /// BetterArgumentException with the key appended to the message.
        /// </summary>
        internal void Add(TKey key, TVal value)
        {
            try
            {
                this.collection.Add(key, value);
            }
            catch (ArgumentException ex)
            {
                throw new BetterArgumentException<TKey>(key, ex.Message + ": '" + key.ToString() + "'", ex.InnerException);
            }
        }

        public int Count { get { return this.collection.Count; } }

        public ICollection<TKey> Keys
        {
            get { return this.collection.Keys; }
        }

        public ICollection<TVal> Values
        {
            get { return this.collection.Values; }
        }

        public bool ContainsKey(TKey key)
        {
            return this.collection.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            return this.collection.Remove(key);
        }

        public bool TryGetValue(TKey key, out TVal value)
        {
            return this.collection.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TVal>[] array, int arrayIndex)
        {
            // Cast to the collection interface to reach its CopyTo for key/value pairs.
            ICollection<KeyValuePair<TKey, TVal>> c = this.collection;
            c.CopyTo(array, arrayIndex);
        }

        public Dictionary<TKey, TVal> ToDictionary()
        {
            // Builds a new Dictionary, so the result can be changed without touching the wrapped
            // one.
            Dictionary<TKey, TVal> newdict = new Dictionary<TKey, TVal>();
            foreach (KeyValuePair<TKey, TVal> kvp in this.collection)
            {
                newdict[kvp.Key] = kvp.Value;
            }

            return newdict;
        }
        #endregion
    }

    internal sealed class ReadOnlyDictWrapperDebugView<TKey, TValue>
    {
        ReadOnlyDictWrapper<TKey, TValue> dict;

        public ReadOnlyDictWrapperDebugView(ReadOnlyDictWrapper<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            this.dict = dictionary;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public KeyValuePair<TKey, TValue>[] Items
        {
            get
            {
                // Sizes the array from Count and fills it through CopyTo to give the debugger its
                // flattened view.
                KeyValuePair<TKey, TValue>[] items = new KeyValuePair<TKey, TValue>[this.dict.Count];
                this.dict.CopyTo(items, 0);
                return items;
            }
        }
    }
}
