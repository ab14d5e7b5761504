// Stand-in for Xamarin.Forms: ItemsView, CarouselView, IndicatorView and ItemsLayoutOrientation. An items view makes a view from its
// template for each item (as a renderer would) and keeps Position and CurrentItem in step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public enum ItemsLayoutOrientation
    {
        Vertical,
        Horizontal,
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double HorizontalOffset { get; set; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        internal PositionChangedEventArgs(int previousPosition, int currentPosition)
        {
            PreviousPosition = previousPosition;
            CurrentPosition = currentPosition;
        }

        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView),
            null, propertyChanged: (bindable, oldValue, newValue) => ((ItemsView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView),
            null, propertyChanged: (bindable, oldValue, newValue) => ((ItemsView)bindable).RebuildItemViews());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility),
            typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        // The views made from the template, one per item (as a renderer would make them).
        readonly List<View> itemViews = new List<View>();

        internal ItemsView()
        {
        }

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;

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

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        internal IList<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>
        /// The groupIndex, position and animate arguments are ignored here. Xamarin.Forms raises
        /// ScrollToRequested for the renderer to scroll. This stub instead lets CarouselView set
        /// Position at once, and only for an index inside the item list.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
            OnScrollToRequested(index);
        }

        protected virtual void OnScrolled(ItemsViewScrolledEventArgs e)
        {
        }

        internal virtual void OnScrollToRequested(int index)
        {
        }

        internal void SendScrolled(ItemsViewScrolledEventArgs e)
        {
            OnScrolled(e);
            Scrolled?.Invoke(this, e);
        }

        internal virtual void OnItemsChanged()
        {
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged observable)
                observable.CollectionChanged += OnCollectionChanged;
            RebuildItemViews();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildItemViews();
        }

        void RebuildItemViews()
        {
            foreach (var view in itemViews)
                RemoveLogicalChild(view);
            itemViews.Clear();
            foreach (var item in Items)
            {
                var template = ItemTemplate?.SelectDataTemplate(item, this);
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                itemViews.Add(view);
                AddLogicalChild(view);
            }
            OnItemsChanged();
        }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0,
            BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).OnPositionPropertyChanged((int)oldValue, (int)newValue));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null,
            BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).OnCurrentItemPropertyChanged(newValue));
        public static readonly BindableProperty IsDraggingProperty = BindableProperty.Create(nameof(IsDragging), typeof(bool), typeof(CarouselView), false);
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsScrollAnimatedProperty = BindableProperty.Create(nameof(IsScrollAnimated), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsBounceEnabledProperty = BindableProperty.Create(nameof(IsBounceEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = BindableProperty.Create(nameof(PeekAreaInsets), typeof(Thickness), typeof(CarouselView),
            default(Thickness));
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView),
            null, propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).LinkIndicatorView((IndicatorView)oldValue, (IndicatorView)newValue));

        bool syncing;

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public bool IsDragging => (bool)GetValue(IsDraggingProperty);
        public bool Loop
        {
            get { return (bool)GetValue(LoopProperty); }
            set { SetValue(LoopProperty, value); }
        }

        public bool IsScrollAnimated
        {
            get { return (bool)GetValue(IsScrollAnimatedProperty); }
            set { SetValue(IsScrollAnimatedProperty, value); }
        }

        public bool IsBounceEnabled
        {
            get { return (bool)GetValue(IsBounceEnabledProperty); }
            set { SetValue(IsBounceEnabledProperty, value); }
        }

        public Thickness PeekAreaInsets
        {
            get { return (Thickness)GetValue(PeekAreaInsetsProperty); }
            set { SetValue(PeekAreaInsetsProperty, value); }
        }

        public IndicatorView IndicatorView
        {
            get { return (IndicatorView)GetValue(IndicatorViewProperty); }
            set { SetValue(IndicatorViewProperty, value); }
        }

        protected virtual void OnPositionChanged(PositionChangedEventArgs args)
        {
        }

        internal override void OnScrollToRequested(int index)
        {
            if (index >= 0 && index < Items.Count)
                Position = index;
        }

        internal override void OnItemsChanged()
        {
            var items = Items;
            if (items.Count == 0)
            {
                CurrentItem = null;
                return;
            }
            if (Position >= items.Count)
                Position = items.Count - 1;
            else
                CurrentItem = items[Math.Max(0, Position)];
        }

        void OnPositionPropertyChanged(int oldPosition, int newPosition)
        {
            var items = Items;
            if (!syncing)
            {
                syncing = true;
                try
                {
                    CurrentItem = newPosition >= 0 && newPosition < items.Count ? items[newPosition] : null;
                }
                finally
                {
                    syncing = false;
                }
            }

            // Moving from one item to the next scrolls by one item width.
            double width = Math.Max(0, Width);
            // Xamarin.Forms raises Scrolled from the platform's scroll events, with more fields
            // filled in. This stub makes one event per Position change. For example, moving from 1
            // to 3 at Width 300 gives HorizontalDelta 600 and HorizontalOffset 900, and a negative
            // Width counts as 0.
            SendScrolled(new ItemsViewScrolledEventArgs
            {
                HorizontalDelta = (newPosition - oldPosition) * width,
                HorizontalOffset = newPosition * width,
            });
            // Xamarin.Forms also raises the PositionChanged event and runs PositionChangedCommand
            // on a position change. This stub only calls OnPositionChanged.
            var args = new PositionChangedEventArgs(oldPosition, newPosition);
            OnPositionChanged(args);
        }

        /// <summary>
        /// Xamarin.Forms also raises CurrentItemChanged and runs CurrentItemChangedCommand on a
        /// CurrentItem change. This stub only moves Position to the item's index, and an item not
        /// in the list leaves Position unchanged.
        /// </summary>
        void OnCurrentItemPropertyChanged(object item)
        {
            if (syncing)
                return;
            int index = Items.IndexOf(item);
            if (index < 0)
                return;
            syncing = true;
            try
            {
                Position = index;
            }
            finally
            {
                syncing = false;
            }
        }

        void LinkIndicatorView(IndicatorView oldValue, IndicatorView newValue)
        {
            if (oldValue != null)
            {
                oldValue.RemoveBinding(IndicatorView.PositionProperty);
                oldValue.RemoveBinding(IndicatorView.ItemsSourceProperty);
            }
            if (newValue != null)
            {
                newValue.SetBinding(IndicatorView.PositionProperty, new Binding(nameof(Position), BindingMode.TwoWay, source: this));
                newValue.SetBinding(IndicatorView.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            }
        }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0,
            BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorView),
            null, propertyChanged: (bindable, oldValue, newValue) => ((IndicatorView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView),
            Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color),
            typeof(IndicatorView), Color.Default);

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }

        public Color SelectedIndicatorColor
        {
            get { return (Color)GetValue(SelectedIndicatorColorProperty); }
            set { SetValue(SelectedIndicatorColorProperty, value); }
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged observable)
                observable.CollectionChanged += OnCollectionChanged;
            Count = newValue?.Cast<object>().Count() ?? 0;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Count = ItemsSource?.Cast<object>().Count() ?? 0;
        }
    }
}
