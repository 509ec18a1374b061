/*
 * Defines a KeyNotFoundException that carries the missing key as a typed Key property, set once in
 * either constructor; ReadOnlyDictWrapper's indexer throws it, and existing KeyNotFoundException
 * catch blocks still catch it.
 */
using System.Collections.Generic;
using System;

namespace ZendaTro
{
    public class BetterKeyNotFoundException<TKey> : KeyNotFoundException
    {
        public BetterKeyNotFoundException(TKey key, string message)
            : base(message)
        {
            Key = key;
        }


        public BetterKeyNotFoundException(TKey key, string message, Exception innerException)
            : base(message, innerException)
        {
            Key = key;
        }

        public TKey Key
        {
            get;
            private set;
        }
    }
}
