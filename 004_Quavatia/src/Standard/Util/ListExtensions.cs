/*
 * List helpers: an in-place shuffle, a bulk add, and picking the element with the highest score.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavatia.Util
{
    public static class ListExtensions
    {
        /// <summary>
        /// Sorts the passed IList of T randomly
        /// </summary>
        /// <typeparam name="T">List Element typeof</typeparam>
        public static IList<T> SortRandomly<T>(this IList<T> list)
        {
            Random random = new Random();
            // This is a Fisher–Yates shuffle: each position from the end swaps with a random index
            // at or before it. Lists of zero or one element come back unchanged.
            for (int i = list.Count - 1; i >= 1; i--)
            {
                int j = random.Next(0, i + 1);

                // swap values
                var temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
            return list;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> newItems) {
            foreach (var obj in newItems) collection.Add(obj);
        }

        /// <summary>
        /// Throws on an empty sequence; on a tie the earlier element is kept.
        /// </summary>
        public static T MaxBy<T>(this IEnumerable<T> list, Func<T, double> comparer) => list.Aggregate((agg, next) => comparer(next) > comparer(agg) ? next : agg);
    }
}
