/*
 * Adds position lookups over any sequence, giving the zero-based index of the first match or -1.
 */
using System;
using System.Collections.Generic;

namespace System.Linq {
    public static class LinqExtensions {
        public static int FindIndex<T> (this IEnumerable<T> items, Func<T, bool> predicate) {
            if (items == null)
                throw new ArgumentNullException("items");
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            int index = 0;
            // Enumerates lazily and stops at the first match, so later items are never read.
            foreach (var item in items) {
                if (predicate(item))
                    return index;
                index++;
            }

            return -1;
        }

        public static int IndexOf<T> (this IEnumerable<T> items, T item) {
            // Uses the default equality comparer, so searching for null finds the first null item.
            return items.FindIndex(i => EqualityComparer<T>.Default.Equals(item, i));
        }
    }
}
