/*
 * A collapsible frame with a header row (an icon area beside a header area), a divider and a main
 * content area stacked below it. The Icon, HeaderContent and MainContent bindable properties put
 * their views into the matching inner ContentViews whenever they change. IsOpen shows or hides the
 * header area, the divider and the main area. Tapping the icon toggles IsOpen, but the tap handler
 * is attached only while the control has a parent. Changing HorizontalOptions reorders the header
 * row, and disabling the control dims it.
 */
using Quavatia.Styles;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class Popup : Frame
    {
        #region Bindable Properties

        /// <summary>
        /// The icon area is never hidden by UpdateVisibility, so it stays shown and tappable while
        /// the popup is closed.
        /// </summary>
        public static readonly BindableProperty IconProperty
            = BindableProperty.Create(
                propertyName: "Icon",
                returnType: typeof(View),
                declaringType: typeof(Popup),
                defaultValue: default(View),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindingObject, oldValue, newValue) =>
                {
                    // A null value empties the icon area.
                    var value = (View)newValue;
                    ((Popup)bindingObject).IconView.Content = value ?? default(View);
                });

        public static readonly BindableProperty HeaderContentProperty
            = BindableProperty.Create(
                propertyName: "HeaderContent",
                returnType: typeof(View),
                declaringType: typeof(Popup),
                defaultValue: default(View),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindingObject, oldValue, newValue) =>
                {
                    // A null value empties the header area.
                    var value = (View)newValue;
                    ((Popup)bindingObject).HeaderView.Content = value ?? default(View);
                });

        public static readonly BindableProperty MainContentProperty
            = BindableProperty.Create(
                propertyName: "MainContent",
                returnType: typeof(View),
                declaringType: typeof(Popup),
                defaultValue: default(View),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindingObject, oldValue, newValue) =>
                {
                    // A null value empties the main area.
                    var value = (View)newValue;
                    ((Popup)bindingObject).MainContainer.Content = value ?? default(View);
                });

        /// <summary>
        /// Defaults to false, so a new Popup starts collapsed; every change re-runs
        /// UpdateVisibility.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty
            = BindableProperty.Create(
                propertyName: "IsOpen",
                returnType: typeof(bool),
                declaringType: typeof(Popup),
                defaultValue: default(bool),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindingObject, oldValue, newValue) =>
                {
                    ((Popup)bindingObject).UpdateVisibility();
                });

        #endregion

        #region Properties

        public View Icon
        {
            get { return (View)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public View HeaderContent
        {
            get { return (View)GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }

        public View MainContent
        {
            get { return (View)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Style EnabledStyle { get; set; }

        public Style DisabledStyle { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the fixed view tree once; the private views are get-only and reused for the
        /// control's lifetime.
        /// </summary>
        public Popup()
        {
            HeaderContainer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
            };

            HeaderView = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = false //Allow content to spill when remaining visible
            };

            IconView = new ContentView
            {
                IsClippedToBounds = false //Allow content to spill when remaining visible
            };

            MainDivider = new BoxView { Style = BoxViewStyles.HorizontalDivider };

            MainContainer = new ContentView();

            SingleTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };

            // Starts with the header before the icon, the same order used for End alignment; the
            // row is rebuilt only when HorizontalOptions changes.
            HeaderContainer.Children.Add(HeaderView);
            HeaderContainer.Children.Add(IconView);

            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    HeaderContainer,
                    MainDivider,
                    MainContainer
                }
            };

            // Only the icon area receives taps; Tapped itself is wired in OnParentSet.
            IconView.GestureRecognizers.Add(SingleTap);

            // Applies the initial IsOpen of false, hiding everything except the icon area.
            UpdateVisibility();
        }

        #endregion

        #region Internal

        private StackLayout HeaderContainer { get; }

        private ContentView HeaderView { get; }

        private ContentView IconView { get; }

        private BoxView MainDivider { get; }

        private ContentView MainContainer { get; }

        private TapGestureRecognizer SingleTap { get; }

        private void Toggle()
        {
            // Goes through the bindable property, so the IsOpen changed callback updates
            // visibility.
            IsOpen = !IsOpen;
        }

        private void OnSingleTapped(object sender, EventArgs e) => Toggle();

        /// <summary>
        /// IconView is left alone, so the icon remains visible in both states.
        /// </summary>
        void UpdateVisibility()
        {
            HeaderView.IsVisible = IsOpen;
            MainDivider.IsVisible = IsOpen;
            MainContainer.IsVisible = IsOpen;
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "HorizontalOptions":
                    // Clearing first keeps each view in the row only once when the order is
                    // rebuilt.
                    HeaderContainer.Children.Clear();

                    // End or EndAndExpand put the icon on the trailing side after the header; any
                    // other option, such as Start, Center or Fill, puts the icon first.
                    if (HorizontalOptions.Equals(LayoutOptions.End) || HorizontalOptions.Equals(LayoutOptions.EndAndExpand))
                    {
                        HeaderContainer.Children.Add(HeaderView);
                        HeaderContainer.Children.Add(IconView);
                    }
                    else
                    {
                        HeaderContainer.Children.Add(IconView);
                        HeaderContainer.Children.Add(HeaderView);
                    }

                    break;
                case "IsEnabled":
                    // A disabled popup is drawn at 0.2 opacity and fully opaque again when
                    // re-enabled.
                    if (IsEnabled) Opacity = 1;
                    else Opacity = 0.2;
                    break;
                default:
                    break;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                // Removing before adding keeps a single subscription if the control is re-parented
                // several times; losing the parent detaches it.
                SingleTap.Tapped -= OnSingleTapped;
                SingleTap.Tapped += OnSingleTapped;
            }
            else SingleTap.Tapped -= OnSingleTapped;
        }
        #endregion

        
    }
}
