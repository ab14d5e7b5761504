/*
 * A content view that layers popups over its own content inside an AbsoluteLayout. Its Content
 * property puts the assigned view at the bottom of that layout. Popups go in through the
 * SetPopupAction and SetPopupRelativeToViewAction delegates, which wrap a view in a PopupView
 * stretched over the whole layout. Each delegate keeps a callback keyed by the wrapped view. When
 * a popup is hidden or loses its parent, that callback runs once and the popup is removed on the
 * main thread.
 */
using Quavatia.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class PopupCapableContentView : ContentView
    {
        /// <summary>
        /// Hides the base Content, which always holds DisguisedLayout; the assigned view is placed
        /// inside that layout.
        /// </summary>
        public new Xamarin.Forms.View Content
        {
            get { return (Xamarin.Forms.View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The layout takes no touches itself, but because input transparency is not cascaded its
        /// children still do.
        /// </summary>
        public AbsoluteLayout DisguisedLayout = new AbsoluteLayout()
        {
            InputTransparent = true,
            CascadeInputTransparent = false
        };

        /// <summary>
        /// Keyed by each popup's inner content view; Dictionary.Add throws if the same view is
        /// registered again while its entry is still pending.
        /// </summary>
        private Dictionary<View, Action> OnPopupInvisible = new Dictionary<View, Action>();
        public PopupCapableContentView()
        {
            InputTransparent = true;
            CascadeInputTransparent = false;
            base.Content = DisguisedLayout;

            SetPopupAction = (view, action, shouldRemainOnTop) =>
            {
                // A null view is ignored; no popup is added and no callback is stored.
                if (view == null) return;
                var popup = new PopupView()
                {
                    Content = view,
                    ShouldRemainOnTop = shouldRemainOnTop
                };
                AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);
                // With all flags proportional, (.5, .5, 1, 1) centres the popup and sizes it to
                // the full layout.
                AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(.5, .5, 1, 1));
                AddPopup(popup);
                popup.PropertyChanged += OnVisibilityChanged;
                OnPopupInvisible.Add(view, action);
            };

            SetPopupRelativeToViewAction = (view, relativeView, relativePosition, x, y, action, positionPriorities, shouldRemainOnTop) =>
            {
                if (view == null) return;
                var popup = new PopupView()
                {
                    RelativePositionView = relativeView,
                    RelativePosition = relativePosition,
                    PositionPriorities = positionPriorities,
                    OffsetX = x,
                    OffsetY = y,
                    Content = view,
                    ShouldRemainOnTop = shouldRemainOnTop
                };
                AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(.5, .5, 1, 1));
                AddPopup(popup);
                popup.PropertyChanged += OnVisibilityChanged;
                OnPopupInvisible.Add(view, action);
            };
        }

        private void AddPopup(PopupView popup)
        {
            // A new popup goes just before the first popup that must stay on top. With children
            // [content, A, T1, T2], where T1 and T2 stay on top, any new popup lands at index 2,
            // even one marked to stay on top itself.
            var firstTopView = DisguisedLayout.Children.FirstOrDefault(child => (child as PopupView)?.ShouldRemainOnTop == true);
            if(firstTopView != null)
            {
                var index = DisguisedLayout.Children.IndexOf(firstTopView);
                DisguisedLayout.Children.Insert(index, popup);
            } 
            else DisguisedLayout.Children.Add(popup);
        }

        private void OnVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires when a popup loses its parent or its IsVisible turns false; other property
            // changes are ignored.
            if ((e.PropertyName.Equals("Parent") && (sender as View).Parent == null)
                || (e.PropertyName.Equals("IsVisible") && !(sender as View).IsVisible))
            {
                (sender as View).PropertyChanged -= OnVisibilityChanged;

                // Looks up the callback by the popup's content, invokes it, and then removes the
                // entry so it cannot run twice.
                if (OnPopupInvisible.TryGetValue((sender as PopupView).Content, out Action action))
                {
                    action?.Invoke();
                    OnPopupInvisible?.Remove((sender as PopupView).Content);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The Contains check skips popups that are already gone, as in the lost-parent
                    // case.
                    if(DisguisedLayout.Children.Contains(sender as View)) DisguisedLayout.Children.Remove(sender as View);
                });
            }
        }

        #region Delegates

        public delegate void PopupSetAction(View view, Action onInvisibleAction = null, bool shouldRemainOnTop = false);
        public delegate void PopupSetRelativeToViewAction(View view, View relativeTo, RelativePosition relativePosition, double offsetX = 0, double offsetY = 0, Action onInvisibleAction = null, ICollection<RelativePosition> positionPriorities = null, bool shouldRemainOnTop = false);

        #endregion

        #region Delegate properties

        /// <summary>
        /// Get-only and assigned in the constructor; callers invoke these to show a view as a
        /// popup.
        /// </summary>
        public virtual PopupSetAction SetPopupAction { get; }
        public virtual PopupSetRelativeToViewAction SetPopupRelativeToViewAction { get; }

        #endregion

        #region BindableProperties

        /// <summary>
        /// Each new Content is inserted at index 0 and stretched to the full layout, so it sits
        /// beneath every popup.
        /// </summary>
        public static readonly new BindableProperty ContentProperty =
        BindableProperty.Create(
            "Content",
            typeof(Xamarin.Forms.View),
            typeof(PopupCapableContentView),
            default(Xamarin.Forms.View),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (BindableObject bindable, object oldValue, object newValue) =>
            {
                (bindable as PopupCapableContentView).DisguisedLayout.Children.Insert(0, newValue as Xamarin.Forms.View);
                AbsoluteLayout.SetLayoutFlags(newValue as Xamarin.Forms.View, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(newValue as Xamarin.Forms.View, new Rectangle(.5, .5, 1, 1));
            });

        #endregion
    }
}
