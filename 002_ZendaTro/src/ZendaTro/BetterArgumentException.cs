/*
 * Defines an ArgumentException that also carries the offending key as a typed Key property, set
 * only by its constructors; ReadOnlyDictWrapper.Add throws it for duplicate keys.
 */
using System;

namespace ZendaTro
{
    public class BetterArgumentException<TKey> : ArgumentException
    {
        public BetterArgumentException(TKey key, string message)
            : base(message)
        {
            Key = key;
        }


        public BetterArgumentException(TKey key, string message, Exception innerException)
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
