// Stand-in for Xamarin.Forms: Layout and Layout<T> (children, padding, measuring and arranging on
// Layout(bounds)), ContentView and the child collection that parents what is put in it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool),
            typeof(Layout), false);
        public static readonly BindableProperty CascadeInputTransparentProperty = BindableProperty.Create(nameof(CascadeInputTransparent),
            typeof(bool), typeof(Layout), true);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout),
            default(Thickness), propertyChanged: (bindable, oldValue, newValue) => ((Layout)bindable).InvalidateLayout(),
            defaultValueCreator: bindable => ((Layout)bindable).DefaultPadding);

        // The children in drawing order (the last one is on top).
        readonly List<Element> visualChildren = new List<Element>();
        bool layingOut;

        public event EventHandler LayoutChanged;

        public bool IsClippedToBounds
        {
            get { return (bool)GetValue(IsClippedToBoundsProperty); }
            set { SetValue(IsClippedToBoundsProperty, value); }
        }

        public bool CascadeInputTransparent
        {
            get { return (bool)GetValue(CascadeInputTransparentProperty); }
            set { SetValue(CascadeInputTransparentProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>The padding a layout has until one is set (Frame: 20).</summary>
        internal virtual Thickness DefaultPadding => default(Thickness);

        /// <summary>Puts <paramref name="view"/> on top of its siblings.</summary>
        public void RaiseChild(View view)
        {
            if (!visualChildren.Remove(view))
                return;
            visualChildren.Add(view);
            MoveLogicalChild(view, visualChildren.Count - 1);
        }

        /// <summary>Places <paramref name="child"/> inside <paramref name="region"/> after its margin, by its layout options.</summary>
        public static void LayoutChildIntoBoundingRegion(VisualElement child, Rectangle region)
        {
            if (!(child is View view))
            {
                child.Layout(region);
                return;
            }
            var margin = view.Margin;
            region = new Rectangle(region.X + margin.Left, region.Y + margin.Top,
                Math.Max(0, region.Width - margin.HorizontalThickness), Math.Max(0, region.Height - margin.VerticalThickness));
            var horizontal = view.HorizontalOptions.Alignment;
            var vertical = view.VerticalOptions.Alignment;
            if (horizontal != LayoutAlignment.Fill || vertical != LayoutAlignment.Fill)
            {
                var request = child.Measure(region.Width, region.Height).Request;
                double width = horizontal == LayoutAlignment.Fill ? region.Width : Math.Min(request.Width, region.Width);
                double height = vertical == LayoutAlignment.Fill ? region.Height : Math.Min(request.Height, region.Height);
                // The alignment offsets here keep their fractions. Xamarin.Forms truncates the
                // start offset to a whole number, so a child centred in 101 units of free space
                // sits half a unit further along than in Xamarin.Forms.
                region = new Rectangle(region.X + Offset(horizontal, region.Width, width), region.Y + Offset(vertical, region.Height, height), width, height);
            }
            child.Layout(region);
        }

        static double Offset(LayoutAlignment alignment, double available, double used)
        {
            switch (alignment)
            {
                case LayoutAlignment.Center:
                    return (available - used) / 2;
                case LayoutAlignment.End:
                    return available - used;
                default:
                    return 0;
            }
        }

        protected abstract void LayoutChildren(double x, double y, double width, double height);

        /// <summary>Tells the layouts above that this one may need another size; the topmost layout then
        /// arranges its whole tree again within its bounds.</summary>
        protected virtual void InvalidateLayout()
        {
            InvalidateMeasure();
            if (!(Parent is Layout) && Width > 0 && Height > 0)
                UpdateChildrenLayout();
        }

        protected virtual bool ShouldInvalidateOnChildAdded(View child)
        {
            return true;
        }

        protected virtual bool ShouldInvalidateOnChildRemoved(View child)
        {
            return true;
        }

        protected virtual void OnChildMeasureInvalidated()
        {
            InvalidateLayout();
        }

        protected void UpdateChildrenLayout()
        {
            if (layingOut || Width < 0 || Height < 0)
                return;
            layingOut = true;
            try
            {
                var padding = Padding;
                LayoutChildren(padding.Left, padding.Top, Math.Max(0, Width - padding.HorizontalThickness),
                    Math.Max(0, Height - padding.VerticalThickness));
            }
            finally
            {
                layingOut = false;
            }
            // The stub raises LayoutChanged after every pass. Xamarin.Forms raises it only when
            // the pass changed the bounds of at least one child.
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateChildrenLayout();
        }

        /// <summary>Adds a child to the visual and logical tree; Layout&lt;T&gt; and the content views call it.</summary>
        internal void AddVisualChild(View child, int index)
        {
            if (index < 0 || index > visualChildren.Count)
                index = visualChildren.Count;
            visualChildren.Insert(index, child);
            AddLogicalChild(child, index);
            child.MeasureInvalidated += OnChildMeasureInvalidated;
            if (ShouldInvalidateOnChildAdded(child))
                InvalidateLayout();
        }

        internal void RemoveVisualChild(View child)
        {
            if (!visualChildren.Remove(child))
                return;
            child.MeasureInvalidated -= OnChildMeasureInvalidated;
            RemoveLogicalChild(child);
            if (ShouldInvalidateOnChildRemoved(child))
                InvalidateLayout();
        }

        void OnChildMeasureInvalidated(object sender, EventArgs e)
        {
            OnChildMeasureInvalidated();
        }

        /// <summary>The size of the children laid on top of each other, plus padding.</summary>
        internal SizeRequest MeasureStacked(IEnumerable<View> children, double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            double width = 0;
            double height = 0;
            foreach (var child in children.Where(c => c.IsVisible))
            {
                var request = child.Measure(Math.Max(0, widthConstraint - padding.HorizontalThickness),
                    Math.Max(0, heightConstraint - padding.VerticalThickness), MeasureFlags.IncludeMargins).Request;
                width = Math.Max(width, request.Width);
                height = Math.Max(height, request.Height);
            }
            return new SizeRequest(new Size(width + padding.HorizontalThickness, height + padding.VerticalThickness));
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ChildCollection children;

        protected Layout()
        {
            children = new ChildCollection(this);
        }

        public IList<T> Children => children;

        protected virtual void OnAdded(T view)
        {
        }

        protected virtual void OnRemoved(T view)
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in children.Where(c => c.IsVisible))
                LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return MeasureStacked(children, widthConstraint, heightConstraint);
        }

        sealed class ChildCollection : Collection<T>
        {
            readonly Layout<T> owner;

            public ChildCollection(Layout<T> owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, T item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.InsertItem(index, item);
                owner.AddVisualChild(item, index);
                owner.OnAdded(item);
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                owner.RemoveVisualChild(item);
                owner.OnRemoved(item);
            }

            protected override void SetItem(int index, T item)
            {
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                var items = this.ToList();
                base.ClearItems();
                foreach (var item in items)
                {
                    owner.RemoveVisualChild(item);
                    owner.OnRemoved(item);
                }
            }
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ContentView)bindable).OnContentChanged((View)oldValue, (View)newValue));

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        void OnContentChanged(View oldValue, View newValue)
        {
            if (oldValue != null)
                RemoveVisualChild(oldValue);
            if (newValue != null)
                AddVisualChild(newValue, 0);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content != null)
                LayoutChildIntoBoundingRegion(Content, new Rectangle(x, y, width, height));
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return MeasureStacked(Content == null ? Enumerable.Empty<View>() : new[] { Content }, widthConstraint, heightConstraint);
        }
    }
}
