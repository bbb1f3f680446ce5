using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MiroMex.Utility
{
    /// <summary>
    /// コレクション共通処理
    /// </summary>
    public static class CollectionUtility
    {
        /// <summary>
        /// Runs at once over the whole sequence. An exception from action stops the loop at that
        /// item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        public static IReadOnlyDictionary<TKey, TValue> ToReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> source)
        {
            // ReadOnlyDictionary wraps source without copying, so later changes to source show
            // through.
            return new ReadOnlyDictionary<TKey, TValue>(source);
        }

        public static IReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source)
        {
            // ToList takes a snapshot, so unlike ToReadOnly, later changes to source do not show
            // through.
            return new ReadOnlyCollection<T>(source.ToList());
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
        {
            TValue value;
            // A missing key gives defaultValue rather than throwing.
            return source.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void AddDistinct<T>(this ICollection<T> source, T item)
        {
            // Contains uses the collection's own equality. On a list each check scans every item,
            // so adding n items this way costs O(n²).
            if (!source.Contains(item))
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// This is not an extension method, so it must be called through CollectionUtility.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
