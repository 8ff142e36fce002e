using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace System
{
	public static partial class IEnumerableExtensions
	{
		public static IEnumerable<T> Reversed<T>(
			this IEnumerable<T> enumerable
		)
		{
			// For sources that are not ILists, every ElementAt walks from the start, so n items
			// cost about n*n steps. The source is read again on each step, so changes made during
			// iteration show up.
			var n = enumerable.Count();
			for (var i = n - 1; i >= 0; i--)
				yield return enumerable.ElementAt(i);
		}

		/// <summary>
		/// ThreadStatic fields get no initializer, since one would run only on the first thread.
		/// They are filled with ??= at first use on each thread.
		/// </summary>
		[ThreadStatic] private static Dictionary<Type, object> cachedArrays;

		/// <summary>
		/// Holds the types whose cached array is currently being handed out. A nested SafeEnumerate
		/// of the same T then gets its own array.
		/// </summary>
		[ThreadStatic] private static HashSet<Type> cacheInUse;

		/// <summary>
		/// Makes a copy of all of the elements of <paramref name="e"/> and yields them to the caller.
		/// This allows the original collection to be changed while the caller iterates through the
		/// copied elements.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="e"></param>
		/// <returns></returns>
		public static IEnumerable<T> SafeEnumerate<T>(
			this IEnumerable<T> e
		)
		{
			// As an iterator, none of this runs until the first MoveNext, so the snapshot is taken
			// then. e is enumerated twice: once here and once in the copy loop.
			var count = e.Count();
			if (count == 0)
				yield break;

			// Keep a cache of arrays for each type for re-use.
			cachedArrays ??= new Dictionary<Type, object>();
			cacheInUse ??= new HashSet<Type>();

			var type = typeof(T);
			T[] arr;
			bool cached;

			if (cacheInUse.Contains(type))
			{
				// No caching if the cached array is already in use.
				arr = new T[count];
				cached = false;
			}
			else
			{
				if (!cachedArrays.TryGetValue(type, out var val))
				{
					arr = new T[count];
					cachedArrays[type] = arr;
				}
				else
				{
					arr = (T[])val;
				}

				// The cached array only grows, so it fits the largest count seen on this thread.
				if (arr.Length < count)
				{
					arr = new T[count];
					cachedArrays[type] = arr;
				}

				cacheInUse.Add(type);
				cached = true;
			}

			var i = 0;
			// If e yields more items now than Count() reported, arr[i++] throws
			// IndexOutOfRangeException.
			foreach (var item in e)
				arr[i++] = item;

			// Fewer items than counted are handled here: only the slots actually filled are
			// yielded.
			count = i;

			for (i = 0; i < count; i++)
				yield return arr[i];

			if (cached)
			{
				cacheInUse.Remove(type);
			}
		}
	}
}
