// Stand-in for Xamarin.Forms.Internals.EnumerableExtensions: IndexOf and ForEach over any sequence.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
    public static class EnumerableExtensions
    {
        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
        {
            if (enumerable == null)
                throw new ArgumentNullException(nameof(enumerable));
            var comparer = EqualityComparer<T>.Default;
            int index = 0;
            foreach (var element in enumerable)
            {
                if (comparer.Equals(element, item))
                    return index;
                index++;
            }
            return -1;
        }

        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration)
                action(item);
        }
    }
}
