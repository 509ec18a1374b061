using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace dortelor.tech
{
	public static class DictionaryExtensions // common dictionary operations w/ less chaff!
	{
		// quick method to get a value from a dictionary while creating and inserting the value if its missing
		public static TValue getOrCreate<TKey, TValue>( this IDictionary<TKey, TValue> d, TKey k ) where TValue : new()
		{
			TValue rv;
			// For a value type, default(TValue) is non-null and is stored. For a reference type a
			// new instance is created. Either way the key exists afterwards.
			if( !d.TryGetValue( k, out rv ) ) // note that this is still a little dirty, but has native support and doesnt require alot of boilerplate
				d[k] = rv = ( default( TValue ) != null ) ? default( TValue ) : new TValue();

			return rv;
		}

		/// <summary>
		/// An omitted defaultValue becomes default(TValue). TryGetValue overwrites rv on a miss, so
		/// the default is assigned again.
		/// </summary>
		public static TValue get<TKey, TValue>( this Dictionary<TKey, TValue> d, TKey k, [Optional] TValue defaultValue ) where TValue : new()
		{
			TValue rv = defaultValue;
			if( !d.TryGetValue( k, out rv ) )
				rv = defaultValue;
			return rv ;
		}

		/// <summary>
		/// A null dictionary returns default(TValue) instead of throwing.
		/// </summary>
		public static TValue getValue<TKey, TValue>( this Dictionary<TKey, TValue> d, TKey k )
		{
			TValue rv = default( TValue );
			if( d != null )
				d.TryGetValue( k, out rv );
			return rv;
		}

		public static TValue get<TKey, TValue>( this SortedDictionary<TKey, TValue> d, TKey k, [Optional]TValue defaultValue ) where TValue : new()
		{
			TValue rv = defaultValue;
			if( !d.TryGetValue( k, out rv ) )
				rv = defaultValue;
			return rv;
		}
		public static TValue getValue<TKey, TValue>( this SortedDictionary<TKey, TValue> d, TKey k )
		{
			TValue rv = default( TValue );
			if( d != null )
				d.TryGetValue( k, out rv );
			return rv;
		}


	}
}
