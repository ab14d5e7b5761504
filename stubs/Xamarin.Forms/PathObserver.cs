// Stand-in for Xamarin.Forms: the part of the binding engine that reads and writes a binding path
// ("A.B[key].C", "." for the source itself) and listens to INotifyPropertyChanged along it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    internal sealed class PathObserver : IDisposable
    {
        sealed class Part
        {
            public string Name;
            public bool IsIndexer;
            public string Key;
        }

        readonly List<Part> parts = new List<Part>();
        readonly bool observe;
        readonly Action changed;
        readonly List<IDisposable> subscriptions = new List<IDisposable>();
        object source;

        public PathObserver(string path, bool observe, Action changed)
        {
            this.observe = observe;
            this.changed = changed;
            Parse(path);
        }

        /// <summary>The type of the last step of the path, known once it has been reached.</summary>
        public Type LeafType { get; private set; }

        public void SetSource(object value)
        {
            source = value;
            Subscribe();
        }

        public bool TryGetValue(out object value)
        {
            value = source;
            if (parts.Count == 0)
            {
                LeafType = source?.GetType();
                return true;
            }
            for (int i = 0; i < parts.Count; i++)
            {
                if (value == null)
                    return false;
                Type type;
                if (!TryRead(value, parts[i], out value, out type))
                    return false;
                if (i == parts.Count - 1)
                    LeafType = type;
            }
            return true;
        }

        public bool TrySetValue(object value)
        {
            if (parts.Count == 0)
                return false;
            object owner = source;
            for (int i = 0; i < parts.Count - 1; i++)
            {
                if (owner == null || !TryRead(owner, parts[i], out owner, out _))
                    return false;
            }
            return owner != null && TryWrite(owner, parts[parts.Count - 1], value);
        }

        public void Dispose()
        {
            Unsubscribe();
            source = null;
        }

        void Parse(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;
            path = path.Trim();
            if (path == Binding.SelfPath)
                return;

            foreach (var rawSegment in SplitSegments(path))
            {
                var segment = rawSegment.Trim();
                if (segment.Length == 0 || segment == Binding.SelfPath)
                    continue;
                int bracket = segment.IndexOf('[');
                string name = bracket < 0 ? segment : segment.Substring(0, bracket).Trim();
                if (name.Length > 0)
                    parts.Add(new Part { Name = name });
                while (bracket >= 0)
                {
                    int close = segment.IndexOf(']', bracket);
                    if (close < 0)
                        throw new FormatException($"Binding path \"{path}\": ']' expected");
                    parts.Add(new Part { IsIndexer = true, Key = segment.Substring(bracket + 1, close - bracket - 1).Trim() });
                    bracket = segment.IndexOf('[', close);
                }
            }
        }

        static IEnumerable<string> SplitSegments(string path)
        {
            int depth = 0;
            int start = 0;
            for (int i = 0; i < path.Length; i++)
            {
                if (path[i] == '[')
                    depth++;
                else if (path[i] == ']')
                    depth--;
                else if (path[i] == '.' && depth == 0)
                {
                    yield return path.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return path.Substring(start);
        }

        void Subscribe()
        {
            Unsubscribe();
            if (!observe)
                return;
            object current = source;
            for (int i = 0; i < parts.Count && current != null; i++)
            {
                var part = parts[i];
                if (current is INotifyPropertyChanged notifier)
                {
                    subscriptions.Add(new WeakPropertyChangedSubscription<PathObserver>(notifier, this,
                        (observer, propertyName) => observer.OnPartChanged(part, propertyName)));
                }
                if (i == parts.Count - 1 || !TryRead(current, part, out current, out _))
                    break;
            }
        }

        void Unsubscribe()
        {
            foreach (var subscription in subscriptions)
                subscription.Dispose();
            subscriptions.Clear();
        }

        void OnPartChanged(Part part, string propertyName)
        {
            if (!Matches(part, propertyName))
                return;
            Subscribe();
            changed();
        }

        static bool Matches(Part part, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return true;
            if (!part.IsIndexer)
                return propertyName == part.Name;
            return propertyName == "Item" || propertyName == "Item[]" || propertyName == "Item[" + part.Key + "]"
                || propertyName == "[" + part.Key + "]";
        }

        static bool TryRead(object owner, Part part, out object value, out Type type)
        {
            value = null;
            type = null;
            if (!part.IsIndexer)
            {
                var property = FindProperty(owner.GetType(), part.Name);
                if (property == null || property.GetMethod == null || !property.GetMethod.IsPublic)
                    return false;
                type = property.PropertyType;
                value = property.GetValue(owner);
                return true;
            }

            if (owner is Array array && array.Rank == 1 && int.TryParse(part.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int arrayIndex))
            {
                type = owner.GetType().GetElementType();
                if (arrayIndex < 0 || arrayIndex >= array.Length)
                    return false;
                value = array.GetValue(arrayIndex);
                return true;
            }

            foreach (var indexer in FindIndexers(owner.GetType()))
            {
                if (indexer.GetMethod == null || !TryConvertKey(part.Key, indexer.GetIndexParameters()[0].ParameterType, out object key))
                    continue;
                type = indexer.PropertyType;
                try
                {
                    value = indexer.GetValue(owner, new[] { key });
                    return true;
                }
                catch (TargetInvocationException ex) when (ex.InnerException is ArgumentOutOfRangeException
                    || ex.InnerException is KeyNotFoundException || ex.InnerException is IndexOutOfRangeException)
                {
                    return false;
                }
            }
            return false;
        }

        static bool TryWrite(object owner, Part part, object value)
        {
            if (!part.IsIndexer)
            {
                var property = FindProperty(owner.GetType(), part.Name);
                if (property?.SetMethod == null || !property.SetMethod.IsPublic)
                    return false;
                if (!ValueConversion.TryConvert(ref value, property.PropertyType))
                    return false;
                property.SetValue(owner, value);
                return true;
            }

            if (owner is Array array && array.Rank == 1 && int.TryParse(part.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int arrayIndex))
            {
                if (!ValueConversion.TryConvert(ref value, owner.GetType().GetElementType()))
                    return false;
                array.SetValue(value, arrayIndex);
                return true;
            }

            foreach (var indexer in FindIndexers(owner.GetType()))
            {
                if (indexer.SetMethod == null || !TryConvertKey(part.Key, indexer.GetIndexParameters()[0].ParameterType, out object key))
                    continue;
                if (!ValueConversion.TryConvert(ref value, indexer.PropertyType))
                    return false;
                indexer.SetValue(owner, value, new[] { key });
                return true;
            }
            return false;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            // With "new" re-declarations several properties share a name: the most derived one wins.
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            foreach (var iface in type.GetInterfaces())
            {
                var property = iface.GetProperty(name);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        static IEnumerable<PropertyInfo> FindIndexers(Type type)
        {
            var indexers = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 1)
                .ToList();
            if (indexers.Count == 0 && typeof(IList).IsAssignableFrom(type))
                indexers.Add(typeof(IList).GetProperty("Item"));
            if (indexers.Count == 0 && typeof(IDictionary).IsAssignableFrom(type))
                indexers.Add(typeof(IDictionary).GetProperty("Item"));
            // Integer keys first when the text is a number, string keys otherwise.
            return indexers.OrderBy(p => p.GetIndexParameters()[0].ParameterType == typeof(string) ? 1 : 0);
        }

        static bool TryConvertKey(string text, Type keyType, out object key)
        {
            key = null;
            if (keyType == typeof(string) || keyType == typeof(object))
            {
                key = text;
                return true;
            }
            if (keyType == typeof(int))
            {
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                    return false;
                key = index;
                return true;
            }
            object converted = text;
            if (!ValueConversion.TryConvert(ref converted, keyType))
                return false;
            key = converted;
            return true;
        }
    }
}
