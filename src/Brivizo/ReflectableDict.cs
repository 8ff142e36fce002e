/*
 * Wraps a Dictionary<K,V> and exposes it through the generic, read-only and non-generic dictionary
 * and collection interfaces, with selected members marked Reflectable. Every member forwards to
 * the one inner dictionary. Key lookup, enumeration order and exceptions are therefore those of
 * Dictionary<K,V>. The constructors differ only in how that inner dictionary is built, and the
 * serialization hooks also pass straight through to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using LiteDB;

namespace Brivizo
{
	public class ReflectableDict<K,V> : IDictionary<K,V>, IReadOnlyDictionary<K,V>, ICollection, ISerializable, IDictionary, IDeserializationCallback
	{
		

		/// <summary>
		/// The only state. Every constructor creates it and nothing replaces it, so all interface
		/// views share it.
		/// </summary>
		[Reflectable]
		Dictionary<K,V> dictionary;

		[Reflectable]
		public ReflectableDict ()
			:base ()
		{
			dictionary = new Dictionary<K, V> ();
		}

		[Reflectable]
		public ReflectableDict (int capacity)
			:base ()
		{
			dictionary = new Dictionary<K, V> (capacity);
		}

		[Reflectable]
		public ReflectableDict (IEqualityComparer<K> comparer)
			:base ()
		{
			dictionary = new Dictionary<K, V> (comparer);
		}

		[Reflectable]
		public ReflectableDict (IDictionary<K,V> dictionary)
		:base ()
		{
			// Copies the entries, so later changes to the source are not seen here; a null source
			// throws.
			this.dictionary = new Dictionary<K, V> (dictionary);
		}

		[Reflectable]
		public ReflectableDict (int capacity, IEqualityComparer<K> comparer)
			:base ()
		{
			dictionary = new Dictionary<K, V> (capacity, comparer);
		}

		[Reflectable]
		public ReflectableDict (IDictionary<K,V> dictionary, IEqualityComparer<K> comparer)
			:base ()
		{
			// Entries are re-keyed under the new comparer. Two source keys that become equal under
			// it, such as "a" and "A" with a case-insensitive comparer, make the constructor
			// throw.
			this.dictionary = new Dictionary<K, V> (dictionary, comparer);
		}

		public void Clear ()
		{
			dictionary.Clear ();
		}

		[Reflectable]
		public void Add (K key, V value)
		{
			// Throws if the key is already present; use the indexer to overwrite.
			dictionary.Add (key, value);
		}

		[Reflectable]
		public bool ContainsKey (K key)
		{
			return dictionary.ContainsKey (key);
		}

		[Reflectable]
		public int Count {
			get {
				return dictionary.Count;
			}
		}

		[Reflectable]
		public Dictionary<K,V>.KeyCollection Keys {
			get {
				// Keys and Values return live views of the inner dictionary, so they change as
				// entries are added or removed.
				return dictionary.Keys;
			}
		}

		[Reflectable]
		public bool Remove (K key)
		{
			return dictionary.Remove (key);
		}

		public bool TryGetValue (K key, out V value)
		{
			return dictionary.TryGetValue (key, out value);
		}

		[Reflectable]
		public Dictionary<K,V>.ValueCollection Values {
			get {
				return dictionary.Values;
			}
		}

		[Reflectable]
		public V this [K key] {
			get {
				// The getter throws KeyNotFoundException for a missing key, while the setter adds
				// or replaces.
				return dictionary [key];
			}
			set {
				dictionary [key] = value;				
			}
		}

		public Dictionary<K,V>.Enumerator GetEnumerator ()
		{
			// Returns the struct enumerator directly so foreach avoids boxing. Changing the
			// dictionary during enumeration makes the next step throw.
			return dictionary.GetEnumerator ();
		}
		#region IEnumerable implementation

		IEnumerator<KeyValuePair<K,V>> IEnumerable<KeyValuePair<K,V>>.GetEnumerator ()
		{
			// The interface versions box that same struct enumerator.
			return (IEnumerator<KeyValuePair<K,V>>)dictionary.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return (IEnumerator)dictionary.GetEnumerator ();
		}


		#endregion


		#region IReadOnlyDictionary implementation

		IEnumerable<K> IReadOnlyDictionary<K,V>.Keys {
			get {
				return ((IReadOnlyDictionary<K,V>)dictionary).Keys;
			}
		}

		IEnumerable<V> IReadOnlyDictionary<K,V>.Values {
			get {
				return ((IReadOnlyDictionary<K,V>)dictionary).Values;
			}
		}

		#endregion


		#region ICollection implementation

		void ICollection.CopyTo (Array array, int index)
		{
			((ICollection)dictionary).CopyTo (array, index);
		}

		bool ICollection.IsSynchronized {
			get {
				return ((ICollection)dictionary).IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				return ((ICollection)dictionary).SyncRoot;
			}
		}

		#endregion


		#region ICollection implementation

		void ICollection<KeyValuePair<K,V>>.CopyTo (KeyValuePair<K,V>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<K,V>>)dictionary).CopyTo (array, arrayIndex);
		}

		bool ICollection<KeyValuePair<K,V>>.IsReadOnly {
			get {
				return ((ICollection<KeyValuePair<K,V>>)dictionary).IsReadOnly;
			}
		}

		#endregion


		#region IDictionary implementation

		bool IDictionary.IsReadOnly {
			get {
				return ((IDictionary)dictionary).IsReadOnly;
			}
		}

		void IDictionary.Clear ()
		{
			((IDictionary)dictionary).Clear ();
		}

		void IDictionary.Add (object key, object value)
		{
			((IDictionary)dictionary).Add (key, value);
		}

		bool IDictionary.Contains (object item)
		{
			// Returns false rather than throwing when the key is not of type K.
			return ((IDictionary)dictionary).Contains (item);
		}

		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// Writes the inner dictionary's own data into info. OnDeserialization below passes the
			// callback on to it in the same way.
			dictionary.GetObjectData (info, context);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator ()
		{
			return ((IDictionary)dictionary).GetEnumerator ();
		}

		bool IDictionary.IsFixedSize {
			get {
				return ((IDictionary)dictionary).IsFixedSize;
			}
		}

		ICollection IDictionary.Keys {
			get {
				return ((IDictionary)dictionary).Keys;
			}
		}

		void IDictionary.Remove (object key)
		{
			((IDictionary)dictionary).Remove (key);
		}

		ICollection IDictionary.Values {
			get {
				return ((IDictionary)dictionary).Values;
			}
		}

		object IDictionary.this[object key] {
			get {
				// For a missing key or a key of the wrong type, the non-generic getter returns
				// null instead of throwing.
				return ((IDictionary)dictionary)[key];
			}
			set {
				((IDictionary)dictionary)[key] = value;
			}
		}

		public void OnDeserialization (object sender)
		{
			dictionary.OnDeserialization (sender);
		}

		#endregion

		#region ICollection implementation

		void ICollection<KeyValuePair<K,V>>.Add (KeyValuePair<K,V> item)
		{
			((ICollection<KeyValuePair<K,V>>)dictionary).Add (item);
		}

		void ICollection<KeyValuePair<K,V>>.Clear ()
		{
			((ICollection<KeyValuePair<K,V>>)dictionary).Clear ();
		}

		bool ICollection<KeyValuePair<K,V>>.Contains (KeyValuePair<K,V> item)
		{
			// Matches only when the key is present and its stored value equals the pair's value.
			// Remove below applies the same test before deleting.
			return ((ICollection<KeyValuePair<K,V>>)dictionary).Contains (item);
		}

		int ICollection<KeyValuePair<K,V>>.Count {
			get {
				return ((ICollection<KeyValuePair<K,V>>)dictionary).Count;
			}
		}

		bool ICollection<KeyValuePair<K,V>>.Remove (KeyValuePair<K,V> item)
		{
			return ((ICollection<KeyValuePair<K,V>>)dictionary).Remove (item);
		}

		#endregion


		#region IDictionary implementation

		ICollection<K> IDictionary<K,V>.Keys {
			get {
				// Hands out the same live collections as the public Keys and Values.
				return Keys;
			}
		}

		ICollection<V> IDictionary<K,V>.Values {
			get {
				return Values;
			}
		}

		#endregion
	}
}
