// Stand-in for Syncfusion.ListView.XForms (Syncfusion.SfListView.XForms): SfListView, SelectionMode,
// ItemHoldingEventArgs.
// The list hands its ItemsSource to its DataSource and shows one item view per shaped item: the view comes from
// ItemTemplate (or its selector), has the item as BindingContext and sits in the list's element tree, inside a
// container that applies ItemSize and ItemSpacing. Views are kept per item while the item stays shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ShapedItems = Syncfusion.DataSource.DataSource;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        internal ItemHoldingEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }

        public bool Handled { get; set; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(SfListView), null, propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).DataSource.Source = (IEnumerable)newValue);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(SfListView), null, propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).RebuildItems());

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(ShapedItems),
            typeof(SfListView), null, propertyChanged: OnDataSourceChanged,
            defaultValueCreator: bindable => new ShapedItems());

        /// <summary>
        /// SelectedItem changes only when set in code, because no tap reaches this stub, and no
        /// item is highlighted with SelectionBackgroundColor as it is in the Syncfusion list.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object),
            typeof(SfListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode),
            typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty SelectionBackgroundColorProperty = BindableProperty.Create(nameof(SelectionBackgroundColor),
            typeof(Color), typeof(SfListView), Color.Default);

        public static readonly BindableProperty FocusBorderColorProperty = BindableProperty.Create(nameof(FocusBorderColor), typeof(Color),
            typeof(SfListView), Color.Default);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness),
            typeof(SfListView), default(Thickness), propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).UpdateContainers());

        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double),
            typeof(SfListView), -1d, propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).UpdateContainers());

        public static readonly BindableProperty AllowGroupExpandCollapseProperty = BindableProperty.Create(nameof(AllowGroupExpandCollapse),
            typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(nameof(AllowSwiping), typeof(bool),
            typeof(SfListView), false);

        public static readonly BindableProperty IsScrollBarVisibleProperty = BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool),
            typeof(SfListView), true);

        public static readonly BindableProperty IsScrollingEnabledProperty = BindableProperty.Create(nameof(IsScrollingEnabled), typeof(bool),
            typeof(SfListView), true);

        /// <summary>
        /// Items sit in a plain StackLayout with no ScrollView, so, unlike the Syncfusion list,
        /// nothing scrolls, and IsScrollingEnabled, IsScrollBarVisible, AllowSwiping and
        /// AllowGroupExpandCollapse are only stored.
        /// </summary>
        readonly StackLayout itemsPanel = new StackLayout { Spacing = 0 };
        readonly Dictionary<object, ContentView> containers = new Dictionary<object, ContentView>();

        public SfListView()
        {
            LicenseCheck.OnControlCreated(this);
            base.Content = itemsPanel;
            DataSource.DisplayItemsChanged += OnDisplayItemsChanged;
        }

        /// <summary>Raised when an item is held (long-pressed); no touch reaches this stand-in, so it is never raised here.</summary>
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ShapedItems DataSource
        {
            get { return (ShapedItems)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public Color SelectionBackgroundColor
        {
            get { return (Color)GetValue(SelectionBackgroundColorProperty); }
            set { SetValue(SelectionBackgroundColorProperty, value); }
        }

        public Color FocusBorderColor
        {
            get { return (Color)GetValue(FocusBorderColorProperty); }
            set { SetValue(FocusBorderColorProperty, value); }
        }

        public Thickness ItemSpacing
        {
            get { return (Thickness)GetValue(ItemSpacingProperty); }
            set { SetValue(ItemSpacingProperty, value); }
        }

        public double ItemSize
        {
            get { return (double)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }

        public bool AllowGroupExpandCollapse
        {
            get { return (bool)GetValue(AllowGroupExpandCollapseProperty); }
            set { SetValue(AllowGroupExpandCollapseProperty, value); }
        }

        public bool AllowSwiping
        {
            get { return (bool)GetValue(AllowSwipingProperty); }
            set { SetValue(AllowSwipingProperty, value); }
        }

        public bool IsScrollBarVisible
        {
            get { return (bool)GetValue(IsScrollBarVisibleProperty); }
            set { SetValue(IsScrollBarVisibleProperty, value); }
        }

        public bool IsScrollingEnabled
        {
            get { return (bool)GetValue(IsScrollingEnabledProperty); }
            set { SetValue(IsScrollingEnabledProperty, value); }
        }

        static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (SfListView)bindable;
            if (oldValue is ShapedItems oldSource)
            {
                oldSource.DisplayItemsChanged -= list.OnDisplayItemsChanged;
                oldSource.Source = null;
            }
            if (newValue is ShapedItems newSource)
            {
                newSource.DisplayItemsChanged += list.OnDisplayItemsChanged;
                newSource.Source = list.ItemsSource;
            }
            list.UpdateItems();
        }

        void OnDisplayItemsChanged(object sender, EventArgs e)
        {
            if (sender == DataSource)
                Device.BeginInvokeOnMainThread(UpdateItems);
        }

        void RebuildItems()
        {
            foreach (ContentView container in containers.Values)
                itemsPanel.Children.Remove(container);
            containers.Clear();
            UpdateItems();
        }

        void UpdateItems()
        {
            IReadOnlyList<object> items = DataSource?.DisplayItems ?? Array.Empty<object>();
            DataTemplate template = ItemTemplate;

            var shown = new HashSet<object>(items.Where(item => item != null));
            foreach (object gone in containers.Keys.Where(item => !shown.Contains(item)).ToList())
            {
                itemsPanel.Children.Remove(containers[gone]);
                containers.Remove(gone);
            }

            if (template == null)
                return;

            // Grouped items follow one another with no group header view between them, where the
            // Syncfusion list shows a header for each group.
            int index = 0;
            foreach (object item in items)
            {
                if (item == null)
                    continue;
                // A view is made for every shown item, where the Syncfusion list creates views
                // only for the items in sight and reuses them while scrolling.
                if (!containers.TryGetValue(item, out ContentView container))
                {
                    container = CreateContainer(template, item);
                    containers[item] = container;
                    itemsPanel.Children.Insert(Math.Min(index, itemsPanel.Children.Count), container);
                }
                else if (itemsPanel.Children.IndexOf(container) != index)
                {
                    itemsPanel.Children.Remove(container);
                    itemsPanel.Children.Insert(Math.Min(index, itemsPanel.Children.Count), container);
                }
                index++;
            }
        }

        ContentView CreateContainer(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);

            var container = new ContentView
            {
                BindingContext = item,
                Content = template.CreateContent() as View,
            };
            ApplyContainerLayout(container);
            return container;
        }

        void UpdateContainers()
        {
            foreach (ContentView container in containers.Values)
                ApplyContainerLayout(container);
        }

        void ApplyContainerLayout(ContentView container)
        {
            container.Padding = ItemSpacing;
            container.HeightRequest = ItemSize > 0 ? ItemSize + ItemSpacing.VerticalThickness : -1;
        }
    }
}

namespace Syncfusion.SfListView.XForms
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}
