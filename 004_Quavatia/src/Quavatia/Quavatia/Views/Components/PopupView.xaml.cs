/*
 * Hosts one popup view next to a Curtain element in an AbsoluteLayout, either filling the whole
 * area or placed beside an anchor view. Setting Content adds the new view and then removes every
 * child except Curtain and that view; OnChildAdded chooses proportional full-size bounds when no
 * anchor is set, or absolute flags otherwise. While RelativePositionView is set, each
 * LayoutChildren pass recomputes the popup bounds through CalculatePopupBounds, which measures the
 * popup, places it with GetDesiredRect and shifts it inside this layout with GetInScreenRect.
 * Hiding the view clears the anchor, and a change in the anchor's measure triggers a delayed
 * relayout.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Util;
using Quavatia.Behaviors;
using System.Runtime.CompilerServices;
using Quavatia.ViewModels;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupView : AbsoluteLayout, IElasticView
    {
        public bool ShouldRemainOnTop = false;

        public PopupView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Clearing the anchor when hidden also detaches the MeasureInvalidated handler through
            // the setter, and children added later fall back to full-size proportional bounds.
            if (propertyName.Equals(IsVisibleProperty.PropertyName) && !IsVisible) RelativePositionView = null;
            else if(propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>(DependencyFetchTarget.GlobalInstance);
                // Once a platform renderer exists, every ElasticViewBehavior is swapped for one
                // fresh instance, so repeated renderer changes still leave exactly one.
                if (rendererResolver.HasRenderer(this))
                {
                    // ToList takes a snapshot first, because removing from Behaviors while the
                    // Where query is still enumerating it would change the collection being
                    // iterated.
                    var behaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                    foreach (var behavior in behaviors) Behaviors.Remove(behavior);
                    this.Behaviors.Add(new ElasticViewBehavior());
                }
            }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            if (child.BindingContext is PopupViewModelBase vm && !vm.IsVisible) vm.IsVisible = true;

            // The flags are chosen when the child is added, so the anchor has to be set before the
            // content for absolute placement to apply. With None, the bounds written in
            // LayoutChildren are plain device-independent units rather than proportions.
            if (RelativePositionView is null)
            {
                // With All flags, (0.5, 0.5, 1, 1) centres the child and gives it the full width
                // and height of this layout.
                AbsoluteLayout.SetLayoutBounds(child, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(child, AbsoluteLayoutFlags.All);
            }
            else AbsoluteLayout.SetLayoutFlags(child, AbsoluteLayoutFlags.None);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (RelativePositionView != null)
            {
                // The popup is taken to be the first child that is not Curtain; the Content setter
                // keeps at most one such child.
                var popupReference = this.Children.FirstOrDefault(child => child != Curtain);
                // Bounds are written before base.LayoutChildren so the base pass lays the child
                // out with the new values.
                AbsoluteLayout.SetLayoutBounds(popupReference, CalculatePopupBounds(popupReference, RelativePositionView, RelativePosition, PositionPriorities, OffsetX, OffsetY));
            }
            base.LayoutChildren(x, y, width, height);
        }

        /// <summary>
        /// Measuring with infinite constraints gives the popup's natural size including margins,
        /// and the anchor rectangle is converted into this layout's coordinates. An explicit
        /// position, or a missing priority list, is used directly, with NonDefined meaning
        /// AlignCenter. Otherwise each priority is tried in order until one fits without shifting.
        /// Example: popup 200x100, anchor at (10,300) size 50x40, priorities [AlignBottomLeft,
        /// AlignBottomRight]: the first gives x = -190 and is shifted, so the second gives x = 60,
        /// y = 340 and is kept.
        /// </summary>
        public Rectangle CalculatePopupBounds(View view, View relativeView, RelativePosition relativePosition, ICollection<RelativePosition> positionPriorities, double constantOffsetX, double constantOffsetY)
        {
            var viewRectSize = view.Measure(double.PositiveInfinity, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
            var viewRect = new Rectangle(0, 0, viewRectSize.Width, viewRectSize.Height);
            var relativeViewRect = ScreenCoordinates.GetAbsoluteBounds(relativeView, this);

            Rect desiredRect = default;
            if (relativePosition != RelativePosition.NonDefined || positionPriorities is null)
            {
                if (relativePosition == RelativePosition.NonDefined) relativePosition = RelativePosition.AlignCenter;

                desiredRect = GetDesiredRect(viewRect, relativeViewRect, relativePosition);
                desiredRect = GetInScreenRect(desiredRect);
            }
            else
            {
                foreach (var position in positionPriorities)
                {
                    var tempRect = GetDesiredRect(viewRect, relativeViewRect, position);
                    desiredRect = GetInScreenRect(tempRect);
                    // If no priority fits, the shifted rectangle of the last one remains. An empty
                    // list leaves the default rectangle at (0,0).
                    if (tempRect == desiredRect) break;
                }
            }

            // The offsets are added after the shift into bounds, so they can move the popup past
            // the edges. Shifting never resizes, so the measured size is used.
            return new Rectangle(desiredRect.X + constantOffsetX, desiredRect.Y + constantOffsetY, viewRectSize.Width, viewRectSize.Height);
        }

        /// <summary>
        /// Only the position changes; the size is always the popup's measured size. Any value
        /// without a case, such as NonDefined, returns a default rectangle at (0,0) with zero size.
        /// Example for AlignBottom: anchor centre x 35 and popup width 200 give x = -65, with y set
        /// to the anchor's bottom.
        /// </summary>
        private Rect GetDesiredRect(Rect viewRect, Rect relativeViewRect, RelativePosition relativePosition)
        {
            Rect desiredRect = default;

            switch (relativePosition)
            {
                // Center popup on @anchor
                case RelativePosition.AlignCenter:
                    desiredRect = new Rect(new Point(relativeViewRect.Center.X - viewRect.Width / 2, relativeViewRect.Center.Y - viewRect.Height / 2), viewRect.Size);
                    break;

                // Center popup horizontally to @anchor, popup top aligns with @anchor bottom
                case RelativePosition.AlignBottom:
                    desiredRect = new Rect(new Point(relativeViewRect.Center.X - viewRect.Width / 2, relativeViewRect.Bottom), viewRect.Size);
                    break;
                // Popup top right to @anchor bottom left
                case RelativePosition.AlignBottomLeft:
                    desiredRect = new Rect(new Point(relativeViewRect.Left - viewRect.Width, relativeViewRect.Bottom), viewRect.Size);
                    break;
                // Popup top left to @anchor bottom right
                case RelativePosition.AlignBottomRight:
                    desiredRect = new Rect(new Point(relativeViewRect.Right, relativeViewRect.Bottom), viewRect.Size);
                    break;
                // Popup right aligns with @anchor left, popup vertically centered
                case RelativePosition.AlignToLeftOf:
                    desiredRect = new Rect(new Point(relativeViewRect.Left - viewRect.Width, relativeViewRect.Center.Y - viewRect.Height / 2), viewRect.Size);
                    break;

                // Popup left aligns with @anchor right, popup vertically centered
                case RelativePosition.AlignToRightOf:
                    desiredRect = new Rect(new Point(relativeViewRect.Right, relativeViewRect.Center.Y - viewRect.Height / 2), viewRect.Size);
                    break;
                
                // Center popup horizontally to @anchor, popup bottom aligns with @anchor top
                case RelativePosition.AlignTop:
                    desiredRect = new Rect(new Point(relativeViewRect.Center.X - viewRect.Width / 2, relativeViewRect.Top - viewRect.Height), viewRect.Size);
                    break;
                
                // Popup bottom right to @anchor top left
                case RelativePosition.AlignTopLeft:
                    desiredRect = new Rect(new Point(relativeViewRect.Left - viewRect.Width, relativeViewRect.Top - viewRect.Height), viewRect.Size);
                    break;
                
                // Popup bottom left to @anchor top right
                case RelativePosition.AlignTopRight:
                    desiredRect = new Rect(new Point(relativeViewRect.Right, relativeViewRect.Top - viewRect.Height), viewRect.Size);
                    break;
            }

            return desiredRect;
        }

        /// <summary>
        /// The rectangle is moved, never resized, to lie within this layout's Width and Height.
        /// Example: width 400 and a 100-wide rectangle at left 350 give right 450, so it shifts by
        /// -50 to left 300. The right and bottom checks run last, so a popup larger than the layout
        /// ends up with its left or top edge negative.
        /// </summary>
        private Rect GetInScreenRect(Rect desiredRect)
        {
            var screenSize = new ValueTuple<double, double>(this.Width, this.Height);

            // Check for left and right boundaries
            if (desiredRect.Left < 0) desiredRect = desiredRect.Offset(-desiredRect.Left, 0);
            if (desiredRect.Right > screenSize.Item1) desiredRect = desiredRect.Offset(screenSize.Item1 - desiredRect.Right, 0);

            // Check for top and bottom boundaries
            if (desiredRect.Top < 0) desiredRect = desiredRect.Offset(0, -desiredRect.Top);
            if (desiredRect.Bottom > screenSize.Item2) desiredRect = desiredRect.Offset(0, screenSize.Item2 - desiredRect.Bottom);

            return desiredRect;
        }

        View _RelativePositionView;
        public View RelativePositionView
        {
            get => _RelativePositionView;
            set
            {
                // Changing the anchor detaches the handler from the old view and attaches it to
                // the new one, so only the current anchor triggers relayouts.
                if (value != _RelativePositionView)
                {
                    if (_RelativePositionView != null) _RelativePositionView.MeasureInvalidated -= OnRelativeViewMeasureInvalidated;
                    _RelativePositionView = value;
                    if (_RelativePositionView != null)
                    {
                        // Removing before adding keeps the handler from being attached twice to
                        // the same view.
                        _RelativePositionView.MeasureInvalidated -= OnRelativeViewMeasureInvalidated;
                        _RelativePositionView.MeasureInvalidated += OnRelativeViewMeasureInvalidated;
                    }
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// After a 200 ms wait, the layout is invalidated so that LayoutChildren recomputes the
        /// bounds from the anchor's new size. Each invalidation schedules its own delayed relayout;
        /// bursts are not merged.
        /// </summary>
        private async void OnRelativeViewMeasureInvalidated(object sender, EventArgs e)
        {
            await Task.Delay(200);
            this.InvalidateLayout();
        }

        /// <summary>
        /// These bodies are empty, so calls through IElasticView have no effect on this view.
        /// </summary>
        public void Rearrange()
        {
        }

        public void Resize()
        {
        }

        RelativePosition _RelativePosition;
        /// <summary>
        /// Like the properties below, this raises a change only when the value differs. The new
        /// value is used the next time LayoutChildren computes bounds.
        /// </summary>
        public RelativePosition RelativePosition
        {
            get => _RelativePosition;
            set
            {
                if (value != _RelativePosition)
                {
                    _RelativePosition = value;
                    OnPropertyChanged();
                }
            }
        }

        ICollection<RelativePosition> _PositionPriorities;
        /// <summary>
        /// Compared by reference, so changing the items of the same collection raises no change.
        /// </summary>
        public ICollection<RelativePosition> PositionPriorities
        {
            get => _PositionPriorities;
            set
            {
                if (value != _PositionPriorities)
                {
                    _PositionPriorities = value;
                    OnPropertyChanged();
                }
            }
        }

        double _OffsetX;
        public double OffsetX
        {
            get => _OffsetX;
            set
            {
                if (value != _OffsetX)
                {
                    _OffsetX = value;
                    OnPropertyChanged();
                }
            }
        }

        double _OffsetY;
        public double OffsetY
        {
            get => _OffsetY;
            set
            {
                if (value != _OffsetY)
                {
                    _OffsetY = value;
                    OnPropertyChanged();
                }
            }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The new view is added first, which runs OnChildAdded; then every child other than
        /// Curtain and the new view is removed, including the old content. Setting null removes all
        /// non-Curtain children.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(PopupView), null, BindingMode.OneWay,
            propertyChanged: (BindableObject bindable, object oldValue, object newValue) =>
            {
                if (newValue is View) (bindable as PopupView).Children.Add(newValue as View);
                // ToList takes a snapshot because Children is changed inside the loop.
                foreach (var child in (bindable as PopupView).Children.ToList()) 
                    if (child != (bindable as PopupView).Curtain && child != newValue as View) 
                        (bindable as PopupView).Children.Remove(child);
            });
    }
}
