/*
 * Appends every element of an array, list, hash set or dictionary key or value collection to the
 * end of an existing list, in the source's enumeration order, without clearing the list first.
 * Each overload throws ArgumentNullException before adding anything when either argument is null.
 * For example, adding [1, 2] to a list [5] gives [5, 1, 2].
 */
using System;
using System.Collections.Generic;

namespace System
{
	public static partial class ListExtensions
	{
		public static void AddTo<T>(this T[] arr, List<T> dest)
		{
			if (arr == null)
				throw new ArgumentNullException(nameof(arr));
			if (dest == null)
				throw new ArgumentNullException(nameof(dest));

			// Arrays and lists are read by index; the hash set and dictionary collections have no
			// indexer, so they use foreach.
			for (int i = 0; i < arr.Length; i++)
			{
				dest.Add(arr[i]);
			}
		}

		public static void AddTo<T>(this List<T> list, List<T> dest)
		{
			if (list == null)
				throw new ArgumentNullException(nameof(list));
			if (dest == null)
				throw new ArgumentNullException(nameof(dest));

			for (int i = 0; i < list.Count; i++)
			{
				dest.Add(list[i]);
			}
		}

		public static void AddTo<T>(this HashSet<T> set, List<T> dest)
		{
			if (set == null)
				throw new ArgumentNullException(nameof(set));
			if (dest == null)
				throw new ArgumentNullException(nameof(dest));

			foreach (T item in set)
			{
				dest.Add(item);
			}
		}

		/// <summary>
		/// TKey here is only the dictionary's key type; the appended items are the values, of type
		/// T.
		/// </summary>
		public static void AddTo<TKey, T>(this Dictionary<TKey, T>.ValueCollection values, List<T> dest)
		{
			if (values == null)
				throw new ArgumentNullException(nameof(values));
			if (dest == null)
				throw new ArgumentNullException(nameof(dest));

			foreach (T item in values)
			{
				dest.Add(item);
			}
		}

		public static void AddTo<T, TValue>(this Dictionary<T, TValue>.KeyCollection keys, List<T> dest)
		{
			if (keys == null)
				throw new ArgumentNullException(nameof(keys));
			if (dest == null)
				throw new ArgumentNullException(nameof(dest));

			foreach (T item in keys)
			{
				dest.Add(item);
			}
		}
	}
}
