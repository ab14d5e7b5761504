// Stand-in helper for the Syncfusion controls: reads a dotted property path ("Name.Value", "X") from an item,
// as their binding paths (XBindingPath, SortDescriptor, GroupDescriptor, DisplayMemberPath) do.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Syncfusion
{
    internal static class PropertyPath
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> cache = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        internal static object GetValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return item;

            object current = item;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                    return null;
                PropertyInfo property = cache.GetOrAdd((current.GetType(), part),
                    key => key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance));
                if (property == null)
                    return null;
                current = property.GetValue(current);
            }
            return current;
        }
    }
}
