// Stand-in for Xamarin.Forms: the concrete layouts the app uses (StackLayout, Grid, AbsoluteLayout, FlexLayout,
// ScrollView, Frame). They measure and place their children when laid out; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum StackOrientation
    {
        Vertical,
        Horizontal,
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation),
            typeof(StackLayout), StackOrientation.Vertical, propertyChanged: (bindable, oldValue, newValue) => ((StackLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d,
            propertyChanged: (bindable, oldValue, newValue) => ((StackLayout)bindable).InvalidateLayout());

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            bool vertical = Orientation == StackOrientation.Vertical;
            double innerWidth = Math.Max(0, widthConstraint - padding.HorizontalThickness);
            double innerHeight = Math.Max(0, heightConstraint - padding.VerticalThickness);
            double along = 0;
            double across = 0;
            int count = 0;
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var request = child.Measure(vertical ? innerWidth : double.PositiveInfinity, vertical ? double.PositiveInfinity : innerHeight,
                    MeasureFlags.IncludeMargins).Request;
                along += vertical ? request.Height : request.Width;
                across = Math.Max(across, vertical ? request.Width : request.Height);
                count++;
            }
            if (count > 1)
                along += Spacing * (count - 1);
            var size = vertical ? new Size(across, along) : new Size(along, across);
            return new SizeRequest(new Size(size.Width + padding.HorizontalThickness, size.Height + padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            bool vertical = Orientation == StackOrientation.Vertical;
            var children = Children.Where(c => c.IsVisible).ToList();
            var sizes = children.Select(child =>
            {
                var request = child.Measure(vertical ? width : double.PositiveInfinity, vertical ? double.PositiveInfinity : height,
                    MeasureFlags.IncludeMargins).Request;
                return vertical ? request.Height : request.Width;
            }).ToList();

            // The stub never shrinks children when the stack overflows: used can exceed available,
            // and later children then run past the end. Xamarin.Forms compresses the children
            // toward their minimum sizes first.
            double used = sizes.Sum() + Spacing * Math.Max(0, children.Count - 1);
            double available = vertical ? height : width;
            var expanding = children.Where(c => (vertical ? c.VerticalOptions : c.HorizontalOptions).Expands).ToList();
            double extra = expanding.Count > 0 && available > used ? (available - used) / expanding.Count : 0;

            double position = vertical ? y : x;
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                double length = sizes[i] + (expanding.Contains(child) ? extra : 0);
                var region = vertical ? new Rectangle(x, position, width, length) : new Rectangle(position, y, length, height);
                LayoutChildIntoBoundingRegion(child, region);
                position += length + Spacing;
            }
        }
    }

    public abstract class DefinitionCollection<T> : IList<T> where T : IDefinition
    {
        readonly List<T> items = new List<T>();

        internal DefinitionCollection()
        {
        }

        public event EventHandler ItemSizeChanged;

        public T this[int index]
        {
            get { return items[index]; }
            set
            {
                Unhook(items[index]);
                items[index] = value;
                Hook(value);
                OnItemSizeChanged();
            }
        }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(T item)
        {
            items.Add(item);
            Hook(item);
            OnItemSizeChanged();
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            Hook(item);
            OnItemSizeChanged();
        }

        public bool Remove(T item)
        {
            if (!items.Remove(item))
                return false;
            Unhook(item);
            OnItemSizeChanged();
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(items[index]);
        }

        public void Clear()
        {
            foreach (var item in items)
                Unhook(item);
            items.Clear();
            OnItemSizeChanged();
        }

        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => items.IndexOf(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void Hook(T item)
        {
            if (item != null)
                item.SizeChanged += OnDefinitionSizeChanged;
        }

        void Unhook(T item)
        {
            if (item != null)
                item.SizeChanged -= OnDefinitionSizeChanged;
        }

        void OnDefinitionSizeChanged(object sender, EventArgs e)
        {
            OnItemSizeChanged();
        }

        void OnItemSizeChanged()
        {
            ItemSizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IDefinition
    {
        event EventHandler SizeChanged;
    }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition),
            GridLength.Star, propertyChanged: (bindable, oldValue, newValue) => ((RowDefinition)bindable).SizeChanged?.Invoke(bindable, EventArgs.Empty));

        public RowDefinition()
        {
        }

        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public event EventHandler SizeChanged;

        public GridLength Height
        {
            get { return (GridLength)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
    }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition),
            GridLength.Star, propertyChanged: (bindable, oldValue, newValue) => ((ColumnDefinition)bindable).SizeChanged?.Invoke(bindable, EventArgs.Empty));

        public ColumnDefinition()
        {
        }

        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public event EventHandler SizeChanged;

        public GridLength Width
        {
            get { return (GridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
    }

    [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
    }

    [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
    }

    public class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var converter = new GridLengthTypeConverter();
            var collection = new RowDefinitionCollection();
            foreach (var part in (value ?? string.Empty).Split(','))
                collection.Add(new RowDefinition((GridLength)converter.ConvertFromInvariantString(part)));
            return collection;
        }
    }

    public class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var converter = new GridLengthTypeConverter();
            var collection = new ColumnDefinitionCollection();
            foreach (var part in (value ?? string.Empty).Split(','))
                collection.Add(new ColumnDefinition((GridLength)converter.ConvertFromInvariantString(part)));
            return collection;
        }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0,
            validateValue: (bindable, value) => (int)value >= 0, propertyChanged: OnCellChanged);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1,
            validateValue: (bindable, value) => (int)value >= 1, propertyChanged: OnCellChanged);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0,
            validateValue: (bindable, value) => (int)value >= 0, propertyChanged: OnCellChanged);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1,
            validateValue: (bindable, value) => (int)value >= 1, propertyChanged: OnCellChanged);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d,
            propertyChanged: (bindable, oldValue, newValue) => ((Grid)bindable).InvalidateLayout());
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d,
            propertyChanged: (bindable, oldValue, newValue) => ((Grid)bindable).InvalidateLayout());
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection),
            typeof(Grid), null, propertyChanged: OnDefinitionsChanged, defaultValueCreator: bindable => Hooked((Grid)bindable, new RowDefinitionCollection()));
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions),
            typeof(ColumnDefinitionCollection), typeof(Grid), null, propertyChanged: OnDefinitionsChanged,
            defaultValueCreator: bindable => Hooked((Grid)bindable, new ColumnDefinitionCollection()));

        public RowDefinitionCollection RowDefinitions
        {
            get { return (RowDefinitionCollection)GetValue(RowDefinitionsProperty); }
            set { SetValue(RowDefinitionsProperty, value); }
        }

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get { return (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); }
            set { SetValue(ColumnDefinitionsProperty, value); }
        }

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        static T Hooked<T>(Grid grid, T collection) where T : class
        {
            if (collection is RowDefinitionCollection rows)
                rows.ItemSizeChanged += grid.OnDefinitionSizeChanged;
            if (collection is ColumnDefinitionCollection columns)
                columns.ItemSizeChanged += grid.OnDefinitionSizeChanged;
            return collection;
        }

        static void OnDefinitionsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (Grid)bindable;
            if (oldValue is RowDefinitionCollection oldRows)
                oldRows.ItemSizeChanged -= grid.OnDefinitionSizeChanged;
            if (oldValue is ColumnDefinitionCollection oldColumns)
                oldColumns.ItemSizeChanged -= grid.OnDefinitionSizeChanged;
            if (newValue != null)
                Hooked(grid, newValue);
            grid.PassBindingContextToDefinitions();
            grid.InvalidateLayout();
        }

        static void OnCellChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((bindable as Element)?.Parent as Grid)?.InvalidateLayout();
        }

        void OnDefinitionSizeChanged(object sender, EventArgs e)
        {
            PassBindingContextToDefinitions();
            InvalidateLayout();
        }

        protected override void OnBindingContextChanged()
        {
            PassBindingContextToDefinitions();
            base.OnBindingContextChanged();
        }

        /// <summary>Row and column definitions bind against the grid's context (their Height/Width may be bound).</summary>
        void PassBindingContextToDefinitions()
        {
            var context = BindingContext;
            foreach (var row in RowDefinitions)
                SetInheritedBindingContext(row, context);
            foreach (var column in ColumnDefinitions)
                SetInheritedBindingContext(column, context);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            var (columns, rows) = Solve(Math.Max(0, widthConstraint - padding.HorizontalThickness),
                Math.Max(0, heightConstraint - padding.VerticalThickness), measuring: true);
            double width = columns.Sum() + ColumnSpacing * Math.Max(0, columns.Length - 1);
            double height = rows.Sum() + RowSpacing * Math.Max(0, rows.Length - 1);
            return new SizeRequest(new Size(width + padding.HorizontalThickness, height + padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var (columns, rows) = Solve(width, height, measuring: false);
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                // A Row or Column past the last definition is clamped onto the last row or column
                // here. Xamarin.Forms adds implicit rows and columns for such children instead.
                int column = Math.Min(GetColumn(child), columns.Length - 1);
                int row = Math.Min(GetRow(child), rows.Length - 1);
                int columnEnd = Math.Min(column + GetColumnSpan(child), columns.Length);
                int rowEnd = Math.Min(row + GetRowSpan(child), rows.Length);
                double left = x + Offset(columns, column, ColumnSpacing);
                double top = y + Offset(rows, row, RowSpacing);
                double cellWidth = Offset(columns, columnEnd, ColumnSpacing) - Offset(columns, column, ColumnSpacing) - ColumnSpacing;
                double cellHeight = Offset(rows, rowEnd, RowSpacing) - Offset(rows, row, RowSpacing) - RowSpacing;
                LayoutChildIntoBoundingRegion(child, new Rectangle(left, top, Math.Max(0, cellWidth), Math.Max(0, cellHeight)));
            }
        }

        static double Offset(double[] sizes, int index, double spacing)
        {
            double offset = 0;
            for (int i = 0; i < index; i++)
                offset += sizes[i] + spacing;
            return offset;
        }

        /// <summary>Column widths and row heights: absolute ones as given, auto ones from the children, star ones share the rest.</summary>
        (double[] Columns, double[] Rows) Solve(double width, double height, bool measuring)
        {
            var columnLengths = ColumnDefinitions.Count > 0 ? ColumnDefinitions.Select(c => c.Width).ToArray() : new[] { GridLength.Star };
            var rowLengths = RowDefinitions.Count > 0 ? RowDefinitions.Select(r => r.Height).ToArray() : new[] { GridLength.Star };
            var children = Children.Where(c => c.IsVisible).ToList();
            var requests = children.ToDictionary(c => c, c => c.Measure(width, height, MeasureFlags.IncludeMargins).Request);

            // Only children that span a single column or row feed the auto and star sizes here, so
            // a spanning child never widens the tracks it covers. Xamarin.Forms does size tracks
            // to fit spanning children.
            var columns = Sizes(columnLengths, width, ColumnSpacing, measuring,
                children.Where(c => GetColumnSpan(c) == 1).Select(c => (Math.Min(GetColumn(c), columnLengths.Length - 1), requests[c].Width)));
            var rows = Sizes(rowLengths, height, RowSpacing, measuring,
                children.Where(c => GetRowSpan(c) == 1).Select(c => (Math.Min(GetRow(c), rowLengths.Length - 1), requests[c].Height)));
            return (columns, rows);
        }

        static double[] Sizes(GridLength[] lengths, double available, double spacing, bool measuring, IEnumerable<(int Index, double Size)> content)
        {
            var sizes = new double[lengths.Length];
            var contentSizes = new double[lengths.Length];
            foreach (var (index, size) in content)
                contentSizes[index] = Math.Max(contentSizes[index], size);

            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i].IsAbsolute)
                    sizes[i] = lengths[i].Value;
                else if (lengths[i].IsAuto)
                    sizes[i] = contentSizes[i];
            }

            double totalStars = lengths.Where(l => l.IsStar).Sum(l => l.Value);
            if (totalStars <= 0)
                return sizes;
            double rest = available - sizes.Sum() - spacing * Math.Max(0, lengths.Length - 1);
            if (measuring || double.IsInfinity(available) || rest < 0)
            {
                // Stars take what their content asks, in proportion to their weight.
                double perStar = 0;
                for (int i = 0; i < lengths.Length; i++)
                {
                    if (lengths[i].IsStar && lengths[i].Value > 0)
                        perStar = Math.Max(perStar, contentSizes[i] / lengths[i].Value);
                }
                if (!double.IsInfinity(available) && rest >= 0)
                    perStar = Math.Min(perStar, rest / totalStars);
                if (!measuring && !double.IsInfinity(available) && rest >= 0)
                    perStar = rest / totalStars;
                for (int i = 0; i < lengths.Length; i++)
                {
                    if (lengths[i].IsStar)
                        sizes[i] = perStar * lengths[i].Value;
                }
                return sizes;
            }
            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i].IsStar)
                    sizes[i] = rest * lengths[i].Value / totalStars;
            }
            return sizes;
        }
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        XProportional = 1 << 0,
        YProportional = 1 << 1,
        WidthProportional = 1 << 2,
        HeightProportional = 1 << 3,
        PositionProportional = XProportional | YProportional,
        SizeProportional = WidthProportional | HeightProportional,
        All = ~0,
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;

        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout),
            new Rectangle(0, 0, AutoSize, AutoSize), propertyChanged: OnLayoutPropertyChanged);
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout),
            AbsoluteLayoutFlags.None, propertyChanged: OnLayoutPropertyChanged);

        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);

        static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((bindable as Element)?.Parent as AbsoluteLayout)?.InvalidateLayout();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            double width = 0;
            double height = 0;
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var bounds = GetLayoutBounds(child);
                var flags = GetLayoutFlags(child);
                var request = child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins).Request;
                double childWidth = (flags & AbsoluteLayoutFlags.WidthProportional) != 0 ? 0 : bounds.Width < 0 ? request.Width : bounds.Width;
                double childHeight = (flags & AbsoluteLayoutFlags.HeightProportional) != 0 ? 0 : bounds.Height < 0 ? request.Height : bounds.Height;
                double left = (flags & AbsoluteLayoutFlags.XProportional) != 0 ? 0 : bounds.X;
                double top = (flags & AbsoluteLayoutFlags.YProportional) != 0 ? 0 : bounds.Y;
                width = Math.Max(width, left + childWidth);
                height = Math.Max(height, top + childHeight);
            }
            return new SizeRequest(new Size(width + padding.HorizontalThickness, height + padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var bounds = GetLayoutBounds(child);
                var flags = GetLayoutFlags(child);
                Size request = default(Size);
                if (bounds.Width < 0 || bounds.Height < 0)
                    request = child.Measure(width, height, MeasureFlags.IncludeMargins).Request;

                double childWidth = bounds.Width < 0 ? request.Width
                    : (flags & AbsoluteLayoutFlags.WidthProportional) != 0 ? bounds.Width * width : bounds.Width;
                double childHeight = bounds.Height < 0 ? request.Height
                    : (flags & AbsoluteLayoutFlags.HeightProportional) != 0 ? bounds.Height * height : bounds.Height;
                double left = (flags & AbsoluteLayoutFlags.XProportional) != 0 ? (width - childWidth) * bounds.X : bounds.X;
                double top = (flags & AbsoluteLayoutFlags.YProportional) != 0 ? (height - childHeight) * bounds.Y : bounds.Y;
                var margin = child.Margin;
                child.Layout(new Rectangle(x + left + margin.Left, y + top + margin.Top,
                    Math.Max(0, childWidth - margin.HorizontalThickness), Math.Max(0, childHeight - margin.VerticalThickness)));
            }
        }
    }

    public enum FlexDirection
    {
        Column,
        ColumnReverse,
        Row,
        RowReverse,
    }

    public enum FlexWrap
    {
        NoWrap,
        Wrap,
        Reverse,
    }

    public enum FlexJustify
    {
        Start = 1,
        Center = 2,
        End = 3,
        SpaceBetween = 4,
        SpaceAround = 5,
        SpaceEvenly = 6,
    }

    public enum FlexAlignContent
    {
        Stretch = 1,
        Center = 2,
        Start = 3,
        End = 4,
        SpaceBetween = 5,
        SpaceAround = 6,
        SpaceEvenly = 7,
    }

    public enum FlexAlignItems
    {
        Stretch = 1,
        Center = 2,
        Start = 3,
        End = 4,
    }

    /// <summary>Lays its children out in lines along Direction, wrapping when Wrap allows; lines are justified by JustifyContent.</summary>
    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(FlexDirection), typeof(FlexLayout),
            FlexDirection.Row, propertyChanged: (bindable, oldValue, newValue) => ((FlexLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty WrapProperty = BindableProperty.Create(nameof(Wrap), typeof(FlexWrap), typeof(FlexLayout),
            FlexWrap.NoWrap, propertyChanged: (bindable, oldValue, newValue) => ((FlexLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty JustifyContentProperty = BindableProperty.Create(nameof(JustifyContent), typeof(FlexJustify),
            typeof(FlexLayout), FlexJustify.Start, propertyChanged: (bindable, oldValue, newValue) => ((FlexLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty AlignContentProperty = BindableProperty.Create(nameof(AlignContent), typeof(FlexAlignContent),
            typeof(FlexLayout), FlexAlignContent.Stretch, propertyChanged: (bindable, oldValue, newValue) => ((FlexLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty AlignItemsProperty = BindableProperty.Create(nameof(AlignItems), typeof(FlexAlignItems),
            typeof(FlexLayout), FlexAlignItems.Stretch, propertyChanged: (bindable, oldValue, newValue) => ((FlexLayout)bindable).InvalidateLayout());

        public FlexDirection Direction
        {
            get { return (FlexDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public FlexWrap Wrap
        {
            get { return (FlexWrap)GetValue(WrapProperty); }
            set { SetValue(WrapProperty, value); }
        }

        public FlexJustify JustifyContent
        {
            get { return (FlexJustify)GetValue(JustifyContentProperty); }
            set { SetValue(JustifyContentProperty, value); }
        }

        public FlexAlignContent AlignContent
        {
            get { return (FlexAlignContent)GetValue(AlignContentProperty); }
            set { SetValue(AlignContentProperty, value); }
        }

        public FlexAlignItems AlignItems
        {
            get { return (FlexAlignItems)GetValue(AlignItemsProperty); }
            set { SetValue(AlignItemsProperty, value); }
        }

        bool IsRow => Direction == FlexDirection.Row || Direction == FlexDirection.RowReverse;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var padding = Padding;
            var lines = Lines(Math.Max(0, widthConstraint - padding.HorizontalThickness), Math.Max(0, heightConstraint - padding.VerticalThickness));
            double along = lines.Count == 0 ? 0 : lines.Max(l => l.Along);
            double across = lines.Sum(l => l.Across);
            var size = IsRow ? new Size(along, across) : new Size(across, along);
            return new SizeRequest(new Size(size.Width + padding.HorizontalThickness, size.Height + padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            bool row = IsRow;
            double available = row ? width : height;
            double crossPosition = row ? y : x;
            // The stub never reads AlignContent, so lines always stack from the start of the cross
            // axis at their natural thickness. Xamarin.Forms uses it to stretch or distribute the
            // lines. Nothing shrinks items that overflow a line either.
            foreach (var line in Lines(width, height))
            {
                double free = Math.Max(0, available - line.Along);
                int count = line.Items.Count;
                double start = 0;
                double gap = 0;
                switch (JustifyContent)
                {
                    case FlexJustify.Center:
                        start = free / 2;
                        break;
                    case FlexJustify.End:
                        start = free;
                        break;
                    case FlexJustify.SpaceBetween:
                        gap = count > 1 ? free / (count - 1) : 0;
                        break;
                    case FlexJustify.SpaceAround:
                        gap = free / count;
                        start = gap / 2;
                        break;
                    case FlexJustify.SpaceEvenly:
                        gap = free / (count + 1);
                        start = gap;
                        break;
                }

                bool reverse = Direction == FlexDirection.RowReverse || Direction == FlexDirection.ColumnReverse;
                double position = start;
                foreach (var (child, size) in reverse ? Enumerable.Reverse(line.Items) : line.Items)
                {
                    double childAlong = row ? size.Width : size.Height;
                    double childAcross = AlignItems == FlexAlignItems.Stretch ? line.Across : (row ? size.Height : size.Width);
                    double acrossOffset = AlignItems == FlexAlignItems.Center ? (line.Across - childAcross) / 2
                        : AlignItems == FlexAlignItems.End ? line.Across - childAcross : 0;
                    var region = row
                        ? new Rectangle(x + position, crossPosition + acrossOffset, childAlong, childAcross)
                        : new Rectangle(crossPosition + acrossOffset, y + position, childAcross, childAlong);
                    LayoutChildIntoBoundingRegion(child, region);
                    position += childAlong + gap;
                }
                crossPosition += line.Across;
            }
        }

        sealed class Line
        {
            public readonly List<(View Child, Size Size)> Items = new List<(View, Size)>();
            public double Along;
            public double Across;
        }

        List<Line> Lines(double width, double height)
        {
            bool row = IsRow;
            double available = row ? width : height;
            var lines = new List<Line>();
            var line = new Line();
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var size = child.Measure(row ? double.PositiveInfinity : width, row ? height : double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                double along = row ? size.Width : size.Height;
                if (Wrap != FlexWrap.NoWrap && line.Items.Count > 0 && line.Along + along > available)
                {
                    lines.Add(line);
                    line = new Line();
                }
                line.Items.Add((child, size));
                line.Along += along;
                line.Across = Math.Max(line.Across, row ? size.Height : size.Width);
            }
            if (line.Items.Count > 0)
                lines.Add(line);
            if (Wrap == FlexWrap.Reverse)
                lines.Reverse();
            return lines;
        }
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal,
        Both,
        Neither,
    }

    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End,
    }

    public enum ScrollBarVisibility
    {
        Default,
        Always,
        Never,
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ScrollView)bindable).OnContentChanged((View)oldValue, (View)newValue));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation),
            typeof(ScrollView), ScrollOrientation.Vertical, propertyChanged: (bindable, oldValue, newValue) => ((ScrollView)bindable).InvalidateLayout());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility),
            typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility),
            typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        static readonly BindablePropertyKey ScrollXPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollX), typeof(double), typeof(ScrollView), 0d);
        static readonly BindablePropertyKey ScrollYPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollY), typeof(double), typeof(ScrollView), 0d);
        static readonly BindablePropertyKey ContentSizePropertyKey = BindableProperty.CreateReadOnly(nameof(ContentSize), typeof(Size), typeof(ScrollView),
            default(Size));
        public static readonly BindableProperty ScrollXProperty = ScrollXPropertyKey.BindableProperty;
        public static readonly BindableProperty ScrollYProperty = ScrollYPropertyKey.BindableProperty;
        public static readonly BindableProperty ContentSizeProperty = ContentSizePropertyKey.BindableProperty;

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ScrollOrientation Orientation
        {
            get { return (ScrollOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public double ScrollX => (double)GetValue(ScrollXProperty);
        public double ScrollY => (double)GetValue(ScrollYProperty);
        public Size ContentSize => (Size)GetValue(ContentSizeProperty);

        /// <summary>Scrolls so that the point (x, y) of the content is at the top left, within the scrollable range.</summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            // The stub ignores animated and jumps straight to the position, returning an already
            // finished task. Xamarin.Forms animates when animated is true and completes the task
            // only after the scroll ends.
            ScrollTo(x, y);
            return Task.CompletedTask;
        }

        /// <summary>Scrolls so that <paramref name="element"/> (a descendant of the content) is at the given position.</summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            if (!(element is VisualElement visual))
                throw new ArgumentException("element does not belong to this ScrollView", nameof(element));
            double x = 0;
            double y = 0;
            Element current = visual;
            while (current != null && current != this)
            {
                if (current is VisualElement ve)
                {
                    x += ve.X;
                    y += ve.Y;
                }
                current = current.Parent;
            }
            if (current != this)
                throw new ArgumentException("element does not belong to this ScrollView", nameof(element));

            double TargetFor(double start, double length, double viewport, double scroll)
            {
                switch (position)
                {
                    case ScrollToPosition.Center:
                        return start - (viewport - length) / 2;
                    case ScrollToPosition.End:
                        return start + length - viewport;
                    case ScrollToPosition.MakeVisible:
                        if (start < scroll)
                            return start;
                        if (start + length > scroll + viewport)
                            return start + length - viewport;
                        return scroll;
                    default:
                        return start;
                }
            }

            // As with the other overload, animated has no effect here, and the scroll happens
            // before this method returns.
            ScrollTo(TargetFor(x, visual.Width, Width, ScrollX), TargetFor(y, visual.Height, Height, ScrollY));
            return Task.CompletedTask;
        }

        void ScrollTo(double x, double y)
        {
            var content = ContentSize;
            bool horizontal = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool vertical = Orientation == ScrollOrientation.Vertical || Orientation == ScrollOrientation.Both;
            x = horizontal ? Math.Max(0, Math.Min(x, content.Width - Math.Max(0, Width))) : 0;
            y = vertical ? Math.Max(0, Math.Min(y, content.Height - Math.Max(0, Height))) : 0;
            SetValue(ScrollXPropertyKey, x);
            SetValue(ScrollYPropertyKey, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }

        void OnContentChanged(View oldValue, View newValue)
        {
            if (oldValue != null)
                RemoveVisualChild(oldValue);
            if (newValue != null)
                AddVisualChild(newValue, 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (Content == null)
                return new SizeRequest(Size.Zero);
            var padding = Padding;
            bool horizontal = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool vertical = Orientation == ScrollOrientation.Vertical || Orientation == ScrollOrientation.Both;
            var request = Content.Measure(horizontal ? double.PositiveInfinity : widthConstraint - padding.HorizontalThickness,
                vertical ? double.PositiveInfinity : heightConstraint - padding.VerticalThickness, MeasureFlags.IncludeMargins).Request;
            var size = new Size(request.Width + padding.HorizontalThickness, request.Height + padding.VerticalThickness);
            return new SizeRequest(size, new Size(Math.Min(40, size.Width), Math.Min(40, size.Height)));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content == null)
                return;
            bool horizontal = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool vertical = Orientation == ScrollOrientation.Vertical || Orientation == ScrollOrientation.Both;
            var request = Content.Measure(horizontal ? double.PositiveInfinity : width, vertical ? double.PositiveInfinity : height,
                MeasureFlags.IncludeMargins).Request;
            var size = new Size(horizontal ? Math.Max(width, request.Width) : width, vertical ? Math.Max(height, request.Height) : height);
            LayoutChildIntoBoundingRegion(Content, new Rectangle(x, y, size.Width, size.Height));
            SetValue(ContentSizePropertyKey, size);
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1.0f,
            validateValue: (bindable, value) => (float)value == -1f || (float)value >= 0f);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        internal override Thickness DefaultPadding => new Thickness(20);
    }
}
