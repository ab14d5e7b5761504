/*
 * Stacks the children of an AbsoluteLayout by giving each one its running offset as layout bounds,
 * so the base layout places them end to end along Orientation. Restack runs before every measure
 * pass and every layout pass, and again whenever Orientation changes. For each child it asks
 * GetChildInitialBounds, which re-measures the children in order and adds up the sizes of the
 * visible ones that come before that child.
 */
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// An AbsoluteLayout that stacks its visible children one after the other along <see cref="Orientation"/>,
    /// by giving each its stack position as layout bounds. Children can then be moved freely and
    /// put back at <see cref="GetChildInitialBounds(View)"/>.
    /// </summary>
    public class AbsoluteStackLayout : AbsoluteLayout
    {
        /// <summary>
        /// Changing Orientation restacks at once, which moves the children from a column to a row
        /// or back.
        /// </summary>
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(ItemsLayoutOrientation), typeof(AbsoluteStackLayout), ItemsLayoutOrientation.Vertical,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as AbsoluteStackLayout).Restack());

        public ItemsLayoutOrientation Orientation
        {
            get => (ItemsLayoutOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Measures each child unconstrained, margins included, in order. It returns the target
        /// child's own measured size, placed at the sum of the sizes of the visible children before
        /// it. Hidden children still get a position but add nothing to the offset. Example:
        /// vertical, with visible children of heights 40 and 30 before it, the child goes to x = 0,
        /// y = 70. A view that is not in Children gives an empty Rectangle.
        /// </summary>
        public Rectangle GetChildInitialBounds(View child)
        {
            double x = 0, y = 0;
            foreach (View view in Children)
            {
                Size size = view.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (view == child)
                    return new Rectangle(x, y, size.Width, size.Height);
                if (!view.IsVisible)
                    continue;
                if (Orientation == ItemsLayoutOrientation.Vertical)
                    y += size.Height;
                else
                    x += size.Width;
            }
            return default;
        }

        /// <summary>
        /// Each call measures all children once per child, so the work grows with the square of the
        /// child count.
        /// </summary>
        void Restack()
        {
            foreach (View child in Children)
            {
                Rectangle bounds = GetChildInitialBounds(child);
                // Writes bounds only when the stack position differs from the current layout
                // bounds.
                if (GetLayoutBounds(child) != bounds)
                    SetLayoutBounds(child, bounds);
            }
        }

        /// <summary>
        /// Restacks first so AbsoluteLayout measures itself from the current stack positions.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Restack();
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Restack();
            base.LayoutChildren(x, y, width, height);
        }
    }
}
