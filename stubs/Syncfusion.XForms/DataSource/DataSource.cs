// Stand-in for Syncfusion.DataSource (Syncfusion.DataSource.Portable): DataSource, SortDescriptor,
// GroupDescriptor, ListSortDirection, LiveDataUpdateMode.
// A DataSource shapes its Source into the items a list shows: filtered, grouped and sorted, and shaped again when
// the source collection changes (or, with AllowDataShaping, when an item's property changes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    public enum ListSortDirection
    {
        Ascending,
        Descending,
    }

    public enum LiveDataUpdateMode
    {
        Default,
        AllowDataShaping,
    }

    public class SortDescriptor
    {
        public SortDescriptor(string propertyName, ListSortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }

        public ListSortDirection Direction { get; }
    }

    public class GroupDescriptor
    {
        /// <summary>
        /// Only a property name is taken here; the Syncfusion GroupDescriptor also accepts a
        /// KeySelector function that computes each item's group key.
        /// </summary>
        public string PropertyName { get; set; }
    }

    public class DataSource
    {
        readonly object gate = new object();
        readonly HashSet<INotifyPropertyChanged> watchedItems = new HashSet<INotifyPropertyChanged>();
        IEnumerable source;
        Predicate<object> filter;
        LiveDataUpdateMode liveDataUpdateMode;
        IReadOnlyList<object> displayItems = Array.Empty<object>();

        public DataSource()
        {
            var sortDescriptors = new ObservableCollection<SortDescriptor>();
            sortDescriptors.CollectionChanged += (sender, e) => Refresh();
            SortDescriptors = sortDescriptors;

            var groupDescriptors = new ObservableCollection<GroupDescriptor>();
            groupDescriptors.CollectionChanged += (sender, e) => Refresh();
            GroupDescriptors = groupDescriptors;
        }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; }

        public Predicate<object> Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                Refresh();
            }
        }

        public LiveDataUpdateMode LiveDataUpdateMode
        {
            get { return liveDataUpdateMode; }
            set
            {
                liveDataUpdateMode = value;
                Refresh();
            }
        }

        public void RefreshFilter()
        {
            Refresh();
        }

        /// <summary>The items of Source (set by the list that owns this DataSource).</summary>
        internal IEnumerable Source
        {
            get { return source; }
            set
            {
                if (source is INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= OnSourceCollectionChanged;
                source = value;
                if (source is INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += OnSourceCollectionChanged;
                Refresh();
            }
        }

        /// <summary>The shaped items, in the order they are shown.</summary>
        internal IReadOnlyList<object> DisplayItems
        {
            // Internal in this stub, whereas the Syncfusion DataSource exposes DisplayItems
            // publicly for code that reads the shaped items.
            get
            {
                lock (gate)
                {
                    return displayItems;
                }
            }
        }

        /// <summary>Raised after DisplayItems was shaped anew.</summary>
        internal event EventHandler DisplayItemsChanged;

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        void Refresh()
        {
            lock (gate)
            {
                List<object> items = Snapshot(source);
                WatchItems(liveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping ? items : new List<object>());

                IEnumerable<object> shaped = filter == null ? items : items.Where(item => filter(item));
                shaped = Shape(shaped.ToList());
                displayItems = shaped.ToList().AsReadOnly();
            }
            DisplayItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        IEnumerable<object> Shape(List<object> items)
        {
            // Groups come first, in the order their keys first appear (or sorted, when the key is sorted too);
            // inside a group, the sort descriptors apply in turn. LINQ's ordering is stable.
            IOrderedEnumerable<object> ordered = null;
            foreach (GroupDescriptor group in GroupDescriptors)
            {
                string path = group.PropertyName;
                var firstSeen = new Dictionary<object, int>();
                foreach (object item in items)
                {
                    object key = PropertyPath.GetValue(item, path) ?? NullKey.Instance;
                    if (!firstSeen.ContainsKey(key))
                        firstSeen[key] = firstSeen.Count;
                }
                Func<object, int> keyOrder = item => firstSeen[PropertyPath.GetValue(item, path) ?? NullKey.Instance];
                ordered = ordered == null ? items.OrderBy(keyOrder) : ordered.ThenBy(keyOrder);
            }

            foreach (SortDescriptor sort in SortDescriptors)
            {
                string path = sort.PropertyName;
                Func<object, object> key = item => PropertyPath.GetValue(item, path);
                bool descending = sort.Direction == ListSortDirection.Descending;
                if (ordered == null)
                    ordered = descending ? items.OrderByDescending(key, ValueComparer.Instance) : items.OrderBy(key, ValueComparer.Instance);
                else
                    ordered = descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance);
            }

            return ordered ?? (IEnumerable<object>)items;
        }

        void WatchItems(List<object> items)
        {
            var wanted = new HashSet<INotifyPropertyChanged>(items.OfType<INotifyPropertyChanged>());
            foreach (INotifyPropertyChanged old in watchedItems.Where(item => !wanted.Contains(item)).ToList())
            {
                old.PropertyChanged -= OnItemPropertyChanged;
                watchedItems.Remove(old);
            }
            foreach (INotifyPropertyChanged item in wanted)
            {
                if (watchedItems.Add(item))
                    item.PropertyChanged += OnItemPropertyChanged;
            }
        }

        static List<object> Snapshot(IEnumerable items)
        {
            // The source may be changed from another thread while it is read: read it again then.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return items == null ? new List<object>() : items.Cast<object>().ToList();
                }
                catch (InvalidOperationException) when (attempt < 3)
                {
                }
            }
        }

        sealed class NullKey
        {
            public static readonly NullKey Instance = new NullKey();
        }

        sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                if (x is string a && y is string b)
                    return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
                if (x is IComparable comparable && x.GetType() == y.GetType())
                    return comparable.CompareTo(y);
                return Comparer<object>.Default.Compare(x.ToString(), y.ToString());
            }
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}
