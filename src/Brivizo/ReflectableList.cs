/*
 * Wraps a List<T> behind the generic and non-generic list interfaces, with the generic members
 * marked Reflectable and forwarded unchanged. The non-generic IList members first check that the
 * object can be a T, then cast and forward. A failed check or any exception becomes -1, false or
 * no change. Conversions to and from List<T> share the inner list rather than copying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LiteDB;
using System.Runtime.CompilerServices;

namespace Brivizo
{
	/// <summary>
	/// An implementation of a <see cref="List{T}"/> that can be reflected upon.
	/// </summary>
	public class ReflectableList<T>
		:IList<T>, IList, IReadOnlyList<T>
	{
		/// <summary>
		/// Replaced only by the explicit conversion from List&lt;T&gt;. Each constructor builds a
		/// new list, copying any items it is given.
		/// </summary>
		private List<T> list;

		[Reflectable]
		public ReflectableList ()
		{
			list = new List<T> ();
		}

		[Reflectable]
		public ReflectableList (int capacity)
		{
			list = new List<T> (capacity);
		}

		[Reflectable]
		public ReflectableList (T[] items)
		{
			list = new List<T> (items);
		}

		[Reflectable]
		public ReflectableList (IEnumerable<T> items)
		{
			list = new List<T> (items);
		}

		[Reflectable]
		public ReflectableList (List<T> items)
		{
			list = new List<T> (items);
		}

		#region Implicit conversions

		public static explicit operator List<T> (ReflectableList<T> list)
		{
			// Hands out the inner list itself, so changes through either object are seen by both.
			return list.list;
		}

		public static explicit operator ReflectableList<T> (List<T> list)
		{
			// Wraps the given list without copying it; the empty list made by the parameterless
			// constructor is discarded.
			return new ReflectableList<T> { list = list };
		}

		#endregion

		#region IList implementation

		[Reflectable]
		public int IndexOf (T item)
		{
			return list.IndexOf (item);
		}

		[Reflectable]
		public void Insert (int index, T item)
		{
			list.Insert (index, item);
		}

		[Reflectable]
		public void RemoveAt (int index)
		{
			list.RemoveAt (index);
		}

		[Reflectable]
		public T this [int index] {
			get {
				return list [index];
			}
			set {
				list [index] = value;				
			}
		}

		#endregion

		#region ICollection implementation

		[Reflectable]
		public void Add (T item)
		{
			list.Add (item);
		}

		[Reflectable]
		public void Clear ()
		{
			list.Clear ();
		}

		[Reflectable]
		public bool Contains (T item)
		{
			return list.Contains (item);
		}

		[Reflectable]
		public int Count {
			get {
				return list.Count;
			}
		}

		[Reflectable]
		public bool Remove (T item)
		{
			return list.Remove (item);
		}

		#endregion

		#region IEnumerable implementation

		public List<T>.Enumerator GetEnumerator ()
		{
			return list.GetEnumerator ();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator ()
		{
			return (IEnumerator<T>)list.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			// Boxes the struct enumerator from the public GetEnumerator.
			return (IEnumerator)GetEnumerator ();
		}

		#endregion


		#region IList implementation

		public int Add (object value)
		{
			// A value that is not a T is not added, and -1 is returned; null is a T when T takes
			// null. Any exception thrown by the cast or the add also yields -1.
			if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
				try {
					// Taken before the add, which appends at the end, so it is the new item's
					// index: with 3 items the value goes to index 3.
					int index = list.Count;
					list.Add ((T)value);
					return index;
				}
				catch {
				}
			}
			return -1;
		}

		public bool Contains (object value)
		{
			// Uses the same test as Add(object). A null value with a non-nullable value type T
			// fails it, so the answer is false.
			if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
				try {
					return list.Contains ((T)value);
				}
				catch {
				}
			}
			return false;
		}

		public int IndexOf (object value)
		{
			if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
				try {
					return list.IndexOf ((T)value);
				}
				catch {
				}
			}
			return -1;
		}

		public void Insert (int index, object value)
		{
			if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
				try {
					// An out-of-range index is caught here too, so nothing is inserted and the
					// caller sees no error.
					list.Insert (index, (T)value);
				}
				catch { 
				}
			}
		}

		public bool IsFixedSize {
			get {
				return false;
			}
		}

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		public void Remove (object value)
		{
			if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
				try {
					// Removes only the first equal item, and the result of the removal is
					// discarded.
					list.Remove ((T)value);
				}
				catch { 
				}
			}
		}

		object IList.this [int index] {
			get {
				// The getter is not guarded, so a bad index still throws. The setter below instead
				// ignores a bad index, and values of the wrong type as well.
				return list [index];
			}
			set {
				if (value is T || (value == null && default(T) == null) || typeof(T).IsAssignableFrom (value?.GetType ())) {
					try {
						list [index] = (T)value;
					}
					catch { 
					}
				}
			}
		}

		#endregion

		#region ICollection implementation

		public void CopyTo (Array array, int index)
		{
			// Copies from a snapshot array. The target must have room from index onward and an
			// element type that accepts T, otherwise Array.Copy throws.
			Array.Copy (list.ToArray (), 0, array, index, list.Count);
		}

		public bool IsSynchronized {
			get {
				return false;
			}
		}

		public object SyncRoot {
			get {
				// The wrapper itself serves as the lock object, not the inner list.
				return this;
			}
		}

		void ICollection.CopyTo (Array array, int index)
		{
			CopyTo (array, index);
		}

		int ICollection.Count {
			get {
				return list.Count;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				return false;
			}
		}

		object ICollection.SyncRoot {
			get {
				return this;
			}
		}

		#endregion

		#region ICollection implementation

		public void CopyTo (T[] array, int arrayIndex)
		{
			list.CopyTo (array, arrayIndex);
		}

		#endregion

	}
}
