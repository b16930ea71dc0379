/*
 * Small sequence helpers: a position search by predicate or by equality, a concatenation that
 * treats null as empty, and order-sensitive hash combining.
 */
using System;
using System.Collections.Generic;

namespace Veldevik.Common
{
    public static class EnumerableExtensions
    {
        public static int IndexOfFirst<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            int i = 0;
            foreach (var item in items)
            {
                if (predicate(item))
                    return i;
                ++i;
            }
            // Returns -1 when no item matches or the sequence is empty.
            return -1;
        }

        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            // Uses the default equality comparer, so searching for a null item works.
            return items.IndexOfFirst(i => EqualityComparer<T>.Default.Equals(item, i));
        }

        /// <summary>
        /// This is not an extension method, since it has no "this". It copies both inputs at once
        /// into a new list.
        /// </summary>
        public static IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            var result = new List<T>();
            if (a != null)
            {
                result.AddRange(a);
            }

            if (b != null)
            {
                result.AddRange(b);
            }

            return result;
        }

        /// <summary>
        /// https://stackoverflow.com/a/263416/536576
        /// </summary>
        public static int GetItemsHashCode<T>(IEnumerable<T> items)
        {
            int result = 19;
            foreach (T item in items)
                result = (result * 31) + item.GetHashCode();
            return result;
        }

        /// <summary>
        /// https://stackoverflow.com/a/263416/536576
        /// </summary>
        public static int GetItemsHashCode<T>(IEnumerable<T> items, Func<T, int> getItemHashCodeFunc)
        {
            int result = 19;
            foreach (T item in items)
                result = (result * 31) + getItemHashCodeFunc(item);
            return result;
        }
    }
}
