/*
 * Dictionary and sorted dictionary types whose indexer read and Add rethrow missing-key and
 * duplicate-key failures as exceptions that carry the offending key. Each wrapper exception puts
 * the key's text in front of the original message. The members are hidden with new rather than
 * overridden, so the wrapping happens only when calls go through the hh types themselves; a
 * base-class reference reaches the plain behaviour.
 */
using ZendaTro;
using System;
using System.Collections.Generic;


namespace dortelor.tech
{
    public class hhArgumentException<TKey> : ArgumentException
    {
        public TKey Key { get; private set; }

        /// <summary>
        /// The inner exception is the caught exception's own InnerException, not the caught
        /// exception. Example: a missing key 42 gives a message starting Key='42'.
        /// </summary>
        public hhArgumentException(TKey key, ArgumentException ex)
            : base("Key='" + key + "'.  " + ex.Message, ex.InnerException)
        {
            this.Key = key;
        }
    }

    public class hhKeyNotFoundException<TKey> : KeyNotFoundException
    {
        public TKey Key { get; private set; }

        public hhKeyNotFoundException(TKey key, KeyNotFoundException ex)
            : base("Key='" + key + "'.  " + ex.Message, ex.InnerException)
        {
            this.Key = key;
        }
    }

    public class hhDictionary<TKey, TVal> : Dictionary<TKey, TVal>
    {
        public hhDictionary() : base() { }
        public hhDictionary(hhDictionary<TKey, TVal> d) : base(d) { }

        public new TVal this[TKey key]
        {
            get
            {
                try 
                {
                    return base[key];
                }
                catch(KeyNotFoundException ex)
                {
                    throw new hhKeyNotFoundException<TKey>(key, ex);
                }
            }

            // Only reads are wrapped; the setter adds or replaces and never throws for a missing
            // key.
            set
            {
                base[key] = value;
            }
        }

        
        /// <summary>
        /// A key already present throws hhArgumentException; a null key raises
        /// ArgumentNullException, which derives from ArgumentException, so it is wrapped too.
        /// </summary>
        public new void Add(TKey key, TVal value)
        {
            try
            {
                base.Add(key, value);
            }
            catch (ArgumentException ex)
            {
                throw new hhArgumentException<TKey>(key, ex);
            }
        }
    }

    /// <summary>
    /// C# SortedDictionary throws a generic ArgumentException and KeyNotFoundException.  
    /// We need something more informative and that throws something that can be caught & reported by ProDebugger.
    /// </summary>
    public class hhSortedDictionary<TKey, TVal> : SortedDictionary<TKey, TVal>
    {
        public hhSortedDictionary() : base() { }
        public hhSortedDictionary(hhSortedDictionary<TKey, TVal> d) : base(d) { }

        public new TVal this[TKey key]
        {
            get
            {
                try
                {
                    return base[key];
                }
                catch (KeyNotFoundException ex)
                {
                    throw new hhKeyNotFoundException<TKey>(key, ex);
                }
            }

            set
            {
                base[key] = value;
            }
        }


        public new void Add(TKey key, TVal value)
        {
            try
            {
                base.Add(key, value);
            }
            catch (ArgumentException ex)
            {
                throw new hhArgumentException<TKey>(key, ex);
            }
        }
    }
}
