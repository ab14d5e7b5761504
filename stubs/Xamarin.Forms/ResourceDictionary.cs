// Stand-in for Xamarin.Forms: ResourceDictionary (keyed resources; merged dictionaries are searched after the
// dictionary's own entries, the last merged one first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> mergedDictionaries = new ObservableCollection<ResourceDictionary>();

        public ICollection<ResourceDictionary> MergedDictionaries => mergedDictionaries;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value))
                    return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            // Setting a key here notifies nobody. In Xamarin.Forms it raises the change that
            // updates DynamicResource users.
            set { inner[index] = value; }
        }

        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public int Count => inner.Count;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        /// <summary>
        /// Xamarin.Forms also offers Add(Style), which keys the style by its target type. This stub
        /// has only the keyed Add.
        /// </summary>
        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return inner.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value))
                return true;
            foreach (var merged in mergedDictionaries.Reverse())
            {
                if (merged != null && merged.TryGetValue(key, out value))
                    return true;
            }
            value = null;
            return false;
        }

        public bool Remove(string key)
        {
            return inner.Remove(key);
        }

        public void Clear()
        {
            inner.Clear();
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return inner.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)inner).Remove(item);
        }
    }
}
