/*
 * A dictionary that can also be read with a string key, matching any key whose ToString equals
 * that string. This serves XAML bindings, whose indexer argument arrives as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quavatia.Util
{
    public class XAMLAccesibleDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private Dictionary<string, TValue> StringKeyDictionary = new Dictionary<string, TValue>();

        public new TValue this[string key]
        {
            get
            {
                if (key is string stringKey)
                {
                    //Workaround over "Xamarin forms does not support indexer with different types inside}
                    if (StringKeyDictionary.TryGetValue(stringKey, out var value))
                    {
                        return value;
                    }
                    else
                    {
                        // Scans the keys one by one and uses the first whose text matches.
                        var keyWithValue = Keys.Where(k => k.ToString() == stringKey);
                        if (keyWithValue != null && keyWithValue.Count() > 0)
                        {
                            var correctKey = keyWithValue.First();
                            var correctValue = base[correctKey];
                            // Later string reads come from this cache, even if the entry has since
                            // changed or been removed.
                            StringKeyDictionary.Add(stringKey, correctValue);
                            return base[correctKey];

                        }
                    }
                }
                // A null or unmatched key yields default(TValue) rather than throwing.
                return default;
            }
        }
    }
}
