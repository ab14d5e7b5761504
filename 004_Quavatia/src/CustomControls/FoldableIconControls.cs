/*
 * A Frame-based control that holds a stack of icon views and can fold down to the first icon's
 * size or unfold to show them all, animating its own bounds. Passing an icon to
 * ShowExpandedStackCommand fades the other visible icons out, moves the pressed icon to the first
 * visible slot and shows the view attached to it through ExpandedView in an overlay beside it; a
 * second press reverses this. LastPressedIcon, HiddenIcons, the overlay's opacity and its
 * LayoutChanged subscription are shared state, and ExpandCommand's show branch must run before the
 * hide path because it creates HiddenIcons. IsOpen drives folding, and while that animation runs
 * OnSizeAllocated skips the base layout.
 */
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using Rectangle = Xamarin.Forms.Rectangle;
using Shape = Quavatia.Util.Rectangle.Orientation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// XAML child elements go into MainStack through the Children property.
    /// </summary>
    [ContentProperty("Children")]
    public class FoldableIconControls : Frame, IElasticView
    {
        View _LastPressedIcon;
        bool _IsExpandedCommandShown = false;
        /// <summary>
        /// Null until ExpandCommand's show branch creates it; ShowExpandedCommand fills it and
        /// HideExpandedCommand uses it to decide which icons get input back.
        /// </summary>
        List<View> HiddenIcons;
        double _IconFontSize;

        /// <summary>
        /// Used for the icon fades and for show/hide started by ExpandCommand or a layout change;
        /// IsOpen folding uses a fixed 300 ms instead.
        /// </summary>
        public uint ExpandAnimationDuration_ms { get; set; } = 400;

        /// <summary>
        /// The padding of 5 is counted on each side in both bounds calculations; not clipping lets
        /// the moved icon and the overlay draw past this layout.
        /// </summary>
        AbsoluteLayout MainAbsLayout = new AbsoluteLayout() { Padding = 5, IsClippedToBounds = false };
        /// <summary>
        /// Opacity 0 also serves as the collapsed flag: ExpandCommand reads it to choose show or
        /// hide, and Resize reads it to decide whether to refit.
        /// </summary>
        DeathAbsoluteLayout ExpandedContent = new DeathAbsoluteLayout() { Opacity = 0};
        /// <summary>
        /// GetChildInitialBounds gives each child's resting slot, which the bounds helpers and
        /// HideExpandedCommand return to.
        /// </summary>
        AbsoluteStackLayout MainStack = new AbsoluteStackLayout() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };

        public FoldableIconControls()
        {
            Style = FrameStyles.Default;
            Padding = new Thickness(0);
            IsClippedToBounds = true;

            ToggleVisibilityCommand = new Command(() => IsOpen = !IsOpen);
            ShowExpandedStackCommand = new Command<View>(async(icon) => { if (icon != null) await ExpandCommand(icon); });
            // Proportional bounds make the overlay fill MainAbsLayout, centred.
            AbsoluteLayout.SetLayoutFlags(ExpandedContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ExpandedContent, new Rectangle(0.5, 0.5, 1, 1));

            // MainStack is added after the overlay so the icons draw on top; the show and hide
            // methods swap this with RaiseChild.
            MainAbsLayout.Children.Add(ExpandedContent);
            MainAbsLayout.Children.Add(MainStack);
            Content = MainAbsLayout;
        }

        public IList<View> Children => MainStack.Children;

        public Command ToggleVisibilityCommand { get; }
        public Command<View> ShowExpandedStackCommand { get; }

        /// <summary>
        /// Unfolded size is the union of the first child's slot and the last visible child's slot,
        /// widened by MainStack margin and MainAbsLayout padding. Example: vertical slots
        /// (0,0,40,40) and (0,120,40,40) give union (0,0,40,160); with zero margin and padding 5
        /// the result is (0,0,50,170). With no children it returns an all-zero rectangle.
        /// </summary>
        private Rectangle GetExpandedControlsBounds()
        {
            if (MainStack.Children.Count > 0)
            {
                Rectangle firstChildBounds = MainStack.GetChildInitialBounds(MainStack.Children.First());
                Rectangle lastChildBounds = MainStack.GetChildInitialBounds(MainStack.Children.Where(child => child.IsVisible).Last());
                Rectangle labelBounds = firstChildBounds.Union(lastChildBounds);
                return new Rectangle(labelBounds.X, labelBounds.Y, labelBounds.Width + MainStack.Margin.HorizontalThickness + MainAbsLayout.Padding.HorizontalThickness, labelBounds.Height + MainStack.Margin.VerticalThickness + MainAbsLayout.Padding.VerticalThickness);
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Folded size keeps only the first child's slot with the same insets, so (0,0,40,40)
        /// becomes (0,0,50,50).
        /// </summary>
        private Rectangle GetFoldedControlsBounds()
        {
            if(MainStack.Children.Count > 0)
            {
                Rectangle firstChildBounds = MainStack.GetChildInitialBounds(MainStack.Children.First());
                return new Rectangle(firstChildBounds.X, firstChildBounds.Y, firstChildBounds.Width + MainStack.Margin.HorizontalThickness + MainAbsLayout.Padding.HorizontalThickness, firstChildBounds.Height + MainStack.Margin.VerticalThickness + MainAbsLayout.Padding.VerticalThickness);
            }
            else
                return default;
        }

        /// <summary>
        /// Portrait stacks icons vertically, Landscape and Wide horizontally; any other value keeps
        /// the current orientation.
        /// </summary>
        public virtual void Rearrange()
        {
            switch (App.ViewPort.Shape)
            {
                case Shape.Portrait:
                    MainStack.Orientation = ItemsLayoutOrientation.Vertical;
                    break;
                case Shape.Landscape:
                    MainStack.Orientation = ItemsLayoutOrientation.Horizontal;
                    break;
                case Shape.Wide:
                    MainStack.Orientation = ItemsLayoutOrientation.Horizontal;
                    break;
            }
        }

        /// <summary>
        /// Needs at least one visible child, since First throws otherwise. Shifts the overlay to
        /// that icon's right edge and, if the overlay is showing, reruns the show animation so it
        /// fits the new layout.
        /// </summary>
        public virtual void Resize()
        {
            Rectangle buttonRectangle = AbsoluteLayout.GetLayoutBounds(MainStack.Children.First(child => child.IsVisible));
            ExpandedContent.TranslationX = buttonRectangle.X + buttonRectangle.Width;
            if(ExpandedContent.Opacity != 0)
                OnExpandedContentSizeChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// When detached from a parent, the LayoutChanged handler added by ExpandCommand is removed
        /// so it no longer fires.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if(Parent == null && ExpandedContent != null)
            {
                ExpandedContent.LayoutChanged -= OnExpandedContentSizeChanged;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Once the resolver reports a renderer, any ElasticViewBehavior is replaced by one new
            // instance; ToList copies the matches first so Behaviors is not changed while being
            // enumerated.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    var elasticViewBehavior = Behaviors.Where((bh) => bh is ElasticViewBehavior);
                    foreach (var behavior in elasticViewBehavior.ToList())
                        Behaviors.Remove(behavior);
                    Behaviors.Add(new ElasticViewBehavior());
                    IsEasingLayout = false;
                }
            }
        }

        /// <summary>
        /// Layout changes of the overlay re-run the show animation, but only while an icon is
        /// pressed.
        /// </summary>
        private async void OnExpandedContentSizeChanged(object sender, EventArgs e)
        {
            if (LastPressedIcon != null)
                await ShowExpandedCommand(ExpandAnimationDuration_ms);
        }

        /// <summary>
        /// Change notification is raised only when a different icon is assigned.
        /// </summary>
        public View LastPressedIcon
        {
            get => _LastPressedIcon;
            set
            {
                if (value != _LastPressedIcon)
                {
                    _LastPressedIcon = value;
                    OnPropertyChanged("LastPressedIcon");
                }
            }
        }
        public bool IsExpandedCommandShown
        {
            get => _IsExpandedCommandShown;
            set
            {
                if (value != _IsExpandedCommandShown)
                {
                    _IsExpandedCommandShown = value;
                    OnPropertyChanged("IsExpandedCommandShown");
                }
            }
        }

        /// <summary>
        /// Cancelling every running animation first stops earlier fades and moves from fighting the
        /// new ones. The expanded view is reused if already in the overlay, otherwise read from the
        /// icon's ExpandedView property.
        /// </summary>
        private async Task ShowExpandedCommand(uint duration)
        {
            this.CancelAnimations();
            LastPressedIcon.CancelAnimations();
            ExpandedContent.CancelAnimations();
            foreach (var icon in MainStack.Children)
                icon.CancelAnimations();
            MainAbsLayout.RaiseChild(ExpandedContent);

            View expandedStack;
            if (ExpandedContent.Children.Count > 0)
                expandedStack = ExpandedContent.Children.First();
            else
                expandedStack = GetExpandedView(LastPressedIcon);
            // Measuring with unbounded space gives the view's natural size; it is placed at x 0
            // and the overlay's TranslationX puts it beside the icons.
            Xamarin.Forms.Size sizeReq = expandedStack.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            Rectangle startPosition = AbsoluteLayout.GetLayoutBounds(MainStack.Children.First(child => child.IsVisible));
            Rectangle expandedRectangle = new Rectangle(0, startPosition.Y, sizeReq.Width, sizeReq.Height);

            // Example: first visible icon at (5,5,40,40) and a 200x60 request give
            // expandedRectangle (0,5,200,60); with Padding 0 from the constructor the control
            // becomes 5+40+200+10 = 255 wide and 5+60+10 = 75 high.
            Rectangle layoutRectangle = new Rectangle(X, Y, startPosition.X + startPosition.Width + expandedRectangle.X + expandedRectangle.Width + MainAbsLayout.Padding.HorizontalThickness + Padding.HorizontalThickness, expandedRectangle.Y + expandedRectangle.Height + MainAbsLayout.Padding.VerticalThickness + Padding.VerticalThickness);

            // Clearing the overlay when the bounds change makes the block below add the view again
            // with its new bounds.
            if (AbsoluteLayout.GetLayoutBounds(expandedStack) != expandedRectangle)
            {
                ExpandedContent.Children.Clear();
                AbsoluteLayout.SetLayoutBounds(expandedStack, expandedRectangle);
            }

            List<Task> asyncList = new List<Task>();
            foreach (View icon in MainStack.Children)
                if (icon != LastPressedIcon && icon.IsVisible)
                    asyncList.Add(icon.FadeTo(0, ExpandAnimationDuration_ms));
            asyncList.Add(LastPressedIcon.LayoutTo(startPosition, duration));
            asyncList.Add(this.LayoutTo(layoutRectangle, duration));

            asyncList.Add(ExpandedContent.FadeTo(1, duration));

            // Listing the view in UnnoticedChildren lets it be added without invalidating the
            // overlay's layout.
            if (ExpandedContent.Children.Count == 0)
            {
                if (!ExpandedContent.UnnoticedChildren.Contains(expandedStack))
                    ExpandedContent.UnnoticedChildren.Add(expandedStack);
                ExpandedContent.Children.Add(expandedStack);
            }

            // Faded icons become input transparent so they cannot be tapped, and are recorded so
            // the hide path restores input to just these.
            foreach(View icon in MainStack.Children)
                if(icon != LastPressedIcon && icon.IsVisible)
                {
                    icon.InputTransparent = true;
                    if (!HiddenIcons.Contains(icon))
                        HiddenIcons.Add(icon);
                }
            await Task.WhenAll(asyncList);
            // Set only after every animation has finished.
            IsExpandedCommandShown = true;
        }
        /// <summary>
        /// Reverses the show path: icons go back on top, faded icons fade in and regain input, the
        /// pressed icon returns to its slot and the control grows to its full unfolded bounds.
        /// </summary>
        private async Task HideExpandedCommand(uint duration)
        {
            MainAbsLayout.RaiseChild(MainStack);
            List<Task> asyncList = new List<Task>();
            foreach (View icon in MainStack.Children)
                if (icon != LastPressedIcon && icon.Opacity != 1)
                {
                    if (HiddenIcons.Contains(icon))
                        icon.InputTransparent = false;
                    asyncList.Add(icon.FadeTo(1, duration));
                }

            // The pressed icon may no longer be in the stack, in which case it is not moved.
            if (MainStack.Children.Contains(LastPressedIcon))
            {
                Rectangle returnPosition = MainStack.GetChildInitialBounds(LastPressedIcon);
                asyncList.Add(LastPressedIcon.LayoutTo(returnPosition, duration));
            }
            asyncList.Add(this.LayoutTo(GetExpandedControlsBounds(), duration));
            asyncList.Add(ExpandedContent.FadeTo(0, duration));
            await Task.WhenAll(asyncList);
            // After the fade the child's bounds are zeroed, and the clear is posted to the main
            // thread.
            if(ExpandedContent.Children.Count > 0)
            {
                AbsoluteLayout.SetLayoutBounds(ExpandedContent.Children.First(), new Rectangle(0,0,0,0));
                Device.BeginInvokeOnMainThread(() => ExpandedContent.Children.Clear());
            }
            IsExpandedCommandShown = false;
        }

        /// <summary>
        /// Uses the first child's current X and Width, whereas Resize uses the first visible
        /// child's layout bounds.
        /// </summary>
        private double ExpandedContentTransationX
        {
            get {
                View firstButton = MainStack.Children.First();
                return firstButton.X + firstButton.Width;
            }
        }

        /// <summary>
        /// Walks up Parent from the sender until it reaches a direct child of the stack, so a tap
        /// on a nested element resolves to its icon; the sender must lie inside a stack child.
        /// </summary>
        private async Task ExpandCommand(object sender)
        {
            if (sender is View)
            {
                View pressedIcon = (View)sender;
                while (!Children.Contains(pressedIcon))
                    pressedIcon = (View)pressedIcon.Parent;

                if (ExpandedContent.Opacity == 0)
                {
                    LastPressedIcon = pressedIcon;
                    ExpandedContent.TranslationX = ExpandedContentTransationX;

                    // Subscribed on show and removed on hide before the animation, so layout
                    // changes during hiding do not trigger a re-show.
                    ExpandedContent.LayoutChanged += OnExpandedContentSizeChanged;
                    HiddenIcons = new List<View>();

                    await ShowExpandedCommand(ExpandAnimationDuration_ms);
                }
                else
                {
                    ExpandedContent.LayoutChanged -= OnExpandedContentSizeChanged;
                    await HideExpandedCommand(ExpandAnimationDuration_ms);
                    LastPressedIcon = null;
                }
            }
        }

        public double IconFontSize
        {
            get => _IconFontSize;
            set
            {
                if (value != _IconFontSize)
                {
                    _IconFontSize = value;
                    OnPropertyChanged("IconFontSize");
                }
            }
        }

        #region ExapandedView
        /// <summary>
        /// Attached to each icon to name the view shown when that icon is pressed; default null.
        /// </summary>
        public static readonly BindableProperty ExpandedViewProperty =
            BindableProperty.CreateAttached("ExpandedView", typeof(View), typeof(FoldableIconControls), null);

        public static View GetExpandedView(BindableObject view)
        {
            return (View)view?.GetValue(ExpandedViewProperty);
        }
        public static void SetExpandedView(BindableObject view, View value)
        {
            view?.SetValue(ExpandedViewProperty, value);
        }
        #endregion ExapandedView

        bool IsEasingLayout = false;
        /// <summary>
        /// Skipping the base while IsEasingLayout is true keeps layout passes from overriding the
        /// bounds being animated by IsOpen.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (!IsEasingLayout)
                base.OnSizeAllocated(width, height);
        }

        #region IsOpen
        public bool? IsOpen
        {
            get
            {
                return (bool?)this.GetValue(IsOpenProperty);
            }
            set
            {
                this.SetValue(IsOpenProperty, value);
            }
        }
        /// <summary>
        /// Defaults to true. Closing first collapses an open overlay by passing LastPressedIcon to
        /// ExpandCommand, which takes its hide branch, then animates to the folded bounds over 300
        /// ms. Opening animates to the unfolded bounds only when the old value was not null.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool?), typeof(FoldableIconControls), true, propertyChanged: async (bindable, oldValue, newValue) =>
        {
            FoldableIconControls foldableControls = bindable as FoldableIconControls;
            if (!(bool)newValue)
            {
                if (foldableControls.IsExpandedCommandShown)
                {
                    await foldableControls.ExpandCommand(foldableControls.LastPressedIcon);
                }
                Rectangle newBounds = foldableControls.GetFoldedControlsBounds();
                var easingLayout = foldableControls.LayoutTo(newBounds, 300);
                foldableControls.IsEasingLayout = true;
                await easingLayout;
                foldableControls.IsEasingLayout = false;
            }
            else
            {
                if (oldValue != null)
                {
                    Rectangle newBounds = foldableControls.GetExpandedControlsBounds();
                    var easingLayout = foldableControls.LayoutTo(newBounds, 300);
                    foldableControls.IsEasingLayout = true;
                    await easingLayout;
                    foldableControls.IsEasingLayout = false;
                }
            }
        });
        #endregion IsOpen
    }

    /// <summary>
    /// Children listed in UnnoticedChildren are added or removed without invalidating the layout;
    /// all other children follow the base behaviour.
    /// </summary>
    public class DeathAbsoluteLayout : AbsoluteLayout
    {
        public List<View> UnnoticedChildren { get; } = new List<View>();
        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            if (UnnoticedChildren.Contains(child))
                return false;
            return base.ShouldInvalidateOnChildAdded(child);
        }
        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            if (UnnoticedChildren.Contains(child))
                return false;
            return base.ShouldInvalidateOnChildRemoved(child);
        }
    }
}
