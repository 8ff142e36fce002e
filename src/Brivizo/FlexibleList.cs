using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo
{
	/// <summary>
	/// A dictionary-like structure that represents a list of items that can have
	/// items at any valid integer index.  All items may be iterated over in
	/// order, skipping the blank areas where items are not set.
	/// </summary>
	/// <typeparam name="T">The type of items in this collection.</typeparam>
	public class FlexibleList<T> : IList<T>, ICollection, IReadOnlyList<T>
	{
		/// <summary>
		/// Invariant: indices holds exactly the keys of values, sorted ascending with no
		/// duplicates.
		/// </summary>
		Dictionary<int, T> values;
		List<int> indices;

		/// <summary>
		/// Initializes a new instance of FlexibleList.
		/// </summary>
		public FlexibleList()
		{
			values = new Dictionary<int, T>();
			indices = new List<int>();
		}

		/// <summary>
		/// Initializes a new instance of FlexibleList.
		/// </summary>
		/// <param name="capacity"></param>
		public FlexibleList(int capacity)
		{
			values = new Dictionary<int, T>(capacity);
			indices = new List<int>(capacity);
		}

		/// <summary>
		/// Initializes a new instance of FlexibleList containing the contents of the
		/// specified IEnumerable.
		/// </summary>
		/// <param name="source"></param>
		public FlexibleList(IEnumerable<T> source) : this()
		{
			// Items from source get consecutive indices starting at 0, so the result has no gaps.
			var index = 0;
			foreach (var item in source)
			{
				indices.Add(index);
				values[index] = item;

				index++;
			}
		}

		/// <summary>
		/// Moves all items that are currently on the provided index or higher up by one and
		/// inserts the new item in the empty slot.
		/// </summary>
		public void Insert(int index, T item)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("FlexibleList cannot have items at indices less than 0.");

			// Position in indices of the first occupied index at or after the target; -1 means
			// every item lies before it.
			var insertIndex = GetInsertionIndex(index);

			// Item belongs at the end of the list
			if (insertIndex == -1)
			{
				this[index] = item;
				return;
			}

			// Update all indices and values at those indices to the right of this one
			for (int i = indices.Count - 1; i >= insertIndex; i--)
			{
				var itemIndex = indices[i];
				var value = values[itemIndex];

				values.Remove(itemIndex);
				values[itemIndex + 1] = value;
				indices[i]++;
			}

			// Sneaky bit to insert our value.  Since .Add() is used for insertion at the
			// end of the list, we have to use .Insert at this point, so we need to know
			// whether this value has gone to where it needs to be or not.
			indices.Insert(insertIndex, index);
			values[index] = item;
		}

		/// <summary>
		/// Finds out where an index should go based on its value.
		/// </summary>
		int GetInsertionIndex(int index)
		{
			for (var i = 0; i < indices.Count; i++)
				if (indices[i] >= index)
					return i;

			return -1;
		}

		/// <summary>
		/// Finds the index of the first occurrence of the specified item.
		/// </summary>
		public int IndexOf(T item)
		{
			// Returns the sparse index of the match, not its position in indices.
			for (var i = 0; i < indices.Count; i++)
				if (EqualityComparer<T>.Default.Equals(values[indices[i]], item))
					return indices[i];

			return -1;
		}

		/// <summary>
		/// Removes an item at the specified index and then shifts all following values
		/// left to fill the space.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("FlexibleList cannot have items at indices less than 0.");

			var removeIndex = GetInsertionIndex(index);

			// Index is greater than list count.  Do nothing.
			if (removeIndex == -1)
				return;

			// An empty slot can still be removed: nothing is deleted, but everything after it
			// still shifts left by one.
			if (values.ContainsKey(index))
			{
				values.Remove(index);
				indices.RemoveAt(removeIndex);
			}

			// Update all indices and values to the right of this position
			for (var i = removeIndex; i < indices.Count; i++)
			{
				var itemIndex = indices[i];
				var value = values[itemIndex];

				values.Remove(itemIndex);
				values[itemIndex - 1] = value;
				indices[i]--;
			}
		}

		/// <summary>
		/// Attempts to retrieve a value at the specified index.
		/// </summary>
		/// <returns>Whether or not a value was found at the index.</returns>
		public bool TryGetValue(int index, out T value)
		{
			if (values.TryGetValue(index, out value))
				return true;

			return false;
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public T this[int index]
		{
			get
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("FlexibleList cannot have items at indices less than 0.");

				if (values.TryGetValue(index, out var result))
					return result;

				throw new ArgumentException("FlexibleList did not contain an item at index " + index.ToStringInvariant() + ".");
			}
			set
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("FlexibleList cannot have items at indices less than 0.");

				// If this index is already defined, just overwrite the item
				if (values.ContainsKey(index))
					values[index] = value;
				else
				{
					values[index] = value;

					// Linear scan keeps indices sorted; setting many high indices costs O(n) each.
					for (var i = 0; i < indices.Count; i++)
					{
						// Find the right spot to insert it in the index list
						if (indices[i] > index)
						{
							indices.Insert(i, index);
							return;
						}
					}

					// This is sanity to guarantee that the index at the end is at the
					// greatest index yet
					indices.Add(index);
				}
			}
		}

		/// <returns>Whether or not the collection contains an entry for the specified index.</returns>
		public bool ContainsIndex(int index) => indices.Contains(index);

		/// <summary>
		/// Adds an item to the end of the list.
		/// </summary>
		public void Add(T item)
		{
			int thisIndex;

			// Appends after the highest occupied index, not after Count of stored items; e.g.
			// indices {0, 7} makes the new item index 8.
			if (indices.Count == 0)
				thisIndex = 0;
			else
				thisIndex = indices[indices.Count - 1] + 1;

			indices.Add(thisIndex);
			values[thisIndex] = item;
		}

		/// <summary>
		/// Removes all items in the collection.
		/// </summary>
		public void Clear()
		{
			indices.Clear();
			values.Clear();
		}

		/// <summary>
		/// Determines whether or not the list contains an item.
		/// </summary>
		public bool Contains(T item) => values.Values.Contains(item);

		/// <summary>
		/// Copies all items to an array starting in the specified index.  Empty slots
		/// are kept.
		/// </summary>
		public void CopyTo(T[] array, int arrayIndex)
		{
			if (indices.Count == 0)
				return;

			// Each item lands at arrayIndex plus its own index, so array must be at least
			// arrayIndex + Count long and gaps keep whatever the array held.
			for (var i = 0; i < indices.Count; i++)
				array[arrayIndex + indices[i]] = values[indices[i]];
		}

		/// <summary>
		/// Gets the true count (including empty slots) of the collection.
		/// </summary>
		public int Count
		{
			get
			{
				if (indices.Count > 0)
					return indices[indices.Count - 1] + 1;

				return 0;
			}
		}

		/// <summary>
		/// Returns false.
		/// </summary>
		public bool IsReadOnly => false;

		/// <summary>
		/// Removes the specified item from the list.
		/// </summary>
		public bool Remove(T item)
		{
			var index = IndexOf(item);

			if (index >= 0)
			{
				RemoveAt(index);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets an enumerator to enumerate through the list in order (skipping empty slots).
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			for (var i = 0; i < indices.Count; i++)
				yield return values[indices[i]];
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Gets an enumerable of key/value pairs for the list (skipping empty slots).
		/// </summary>
		public IEnumerable<KeyValuePair<int, T>> Pairs
		{
			get
			{
				for (var i = 0; i < indices.Count; i++)
				{
					var index = indices[i];
					yield return new KeyValuePair<int, T>(index, values[index]);
				}
			}
		}

		/// <summary>
		/// Gets the indices that currently hold items, in order.
		/// </summary>
		public IEnumerable<int> Indices => indices;

		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array", "Cannot copy FlexibleList to null array.");

			if (!(array is T[]))
				throw new ArgumentException(string.Format(
					"Cannot copy FlexibleList of type {0} to array of type {1}.",
					typeof(T).FullName,
					array.GetType().FullName),
					"array"
				);

			CopyTo((T[])array, index);
		}

		public bool IsSynchronized => false;
		public object SyncRoot => this;

		public static explicit operator FlexibleList<T>(List<T> list)
		{
			return new FlexibleList<T>(list);
		}

		public static explicit operator FlexibleList<T>(ReflectableList<T> list)
		{
			return new FlexibleList<T>(list);
		}
	}
}
