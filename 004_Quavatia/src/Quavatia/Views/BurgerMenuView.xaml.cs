/*
 * Hosts a slide-in side menu with three swappable content slots (the app menu, the device menu and
 * the header), and sizes and lays it out by viewport shape. The constructor stores delegates in
 * OneWayToSource bindable properties, so a binding can pass them to its source, which can then
 * call them to replace the device menu or the header. Every content swap calls OnDisappearing on
 * the outgoing ElasticViewBase before replacing it, and OnAppearing on the incoming one
 * afterwards. IsMenuOpen follows MenuIsOpen one way, and its change callback slides MenuFrame and
 * fades Curtain over 300 ms.
 */
using Quavatia.CustomControls;
using Quavatia.Styles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Quavatia.Converters;
using Quavatia.Util;
using Quavatia.Behaviors;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BurgerMenuView : ElasticViewBase
    {
        public BurgerMenuView()
        {
            InitializeComponent();

            // Each lambda wraps a private method. Because these properties are OneWayToSource,
            // assigning them sends the delegate to any bound source rather than reading a value
            // from it.
            SetDeviceMenuAction = (view) => SetDeviceMenu(view);
            SetMenuHeaderAction = (view) => SetMenuHeader(view);
            NotifyUserAction = (notify) => NotifyUser(notify);

            // Binds to MenuIsOpen on the binding context. Each change of that value runs the
            // IsMenuOpenProperty callback and so animates the menu.
            SetBinding(IsMenuOpenProperty, new Binding("MenuIsOpen"));
        }

        public override void Resize()
        {
            // Portrait gives the menu half the viewport width, for example 800 becomes 400.
            // Landscape and Wide give 30 percent, so 800 becomes 240. Any other shape leaves the
            // existing WidthRequest unchanged.
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    MenuGrid.WidthRequest = App.ViewPort.Rect.Width * 0.5f;
                    break;
                case Util.Rectangle.Orientation.Landscape:
                case Util.Rectangle.Orientation.Wide:
                    MenuGrid.WidthRequest = App.ViewPort.Rect.Width * 0.3f;
                    break;
            }

            MenusGrid.Padding = Parameters.ThickMarginLRB;

            HeaderContent.Padding = new Thickness(Parameters.ThickMarginValue, Parameters.ThickMarginValue, 0, 0);

            BurgerIconFrame.Padding = Parameters.ThickMargin;
            BurgerIcon.FontSize = Parameters.FontSizeMedium;
            var burgerIconSize = BurgerIcon.Measure(Double.PositiveInfinity, Double.PositiveInfinity);

            // All the font sizes below scale values from Parameters. The UWP no-device block has
            // an extra USB icon that gets the same size as its BLE icon.
            CurrentAppVersionLabel.FontSize = Parameters.FontSizeTiny * 0.6f;

            NoDeviceBLEIconUWP.FontSize = Parameters.FontSizeLarge * 1.3f;
            NoDeviceUSBIconUWP.FontSize = Parameters.FontSizeLarge * 1.3f;
            NoDeviceTitleUWP.FontSize = Parameters.FontSizeMedium * 0.8f;
            NoDeviceMessageUWP.FontSize = Parameters.FontSizeTiny * 0.8f;

            NoDeviceBLEIcon.FontSize = Parameters.FontSizeLarge * 1.3f;
            NoDeviceTitle.FontSize = Parameters.FontSizeMedium * 0.8f;
            NoDeviceMessage.FontSize = Parameters.FontSizeTiny * 0.8f;
        }

        public override void Rearrange()
        {
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Landscape:
                case Util.Rectangle.Orientation.Wide:
                // The default label shares the Landscape branch, so every shape other than
                // Portrait gets the 35/65 row split and the left-side safe-area exception.
                default:
                    iOSIgnoreSafeAreaBehavior.SetExceptions(MenuGrid, new List<SideExceptions>()
                    {
                        SideExceptions.Left
                    });
                    // The row definitions are cleared first so that repeated calls replace the two
                    // rows instead of appending more.
                    Menu.RowDefinitions.Clear();
                    // The star weights 0.35 and 0.65 share the height in proportion, so on a grid
                    // 1000 high the first row gets 350 and the second gets 650.
                    Menu.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.35, GridUnitType.Star) });
                    Menu.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.65, GridUnitType.Star) });
                    break;
                case Util.Rectangle.Orientation.Portrait:
                    // An empty list sets no side exceptions for MenuGrid in portrait.
                    iOSIgnoreSafeAreaBehavior.SetExceptions(MenuGrid, new List<SideExceptions>());
                    Menu.RowDefinitions.Clear();
                    Menu.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.25, GridUnitType.Star) });
                    Menu.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.75, GridUnitType.Star) });
                    break;
            }
        }

        public View AppMenu
        {
            // The property has only a setter. The old content is told it is disappearing before it
            // is replaced, and the new content is told it is appearing after it is placed.
            set
            {
                (AppMenuView.Content as ElasticViewBase)?.OnDisappearing();

                AppMenuView.Content = value;

                (AppMenuView.Content as ElasticViewBase)?.OnAppearing();
            }
        }

        public static readonly BindableProperty SetDeviceMenuActionProperty = BindableProperty.Create("SetDeviceMenuAction", typeof(Action<View>), typeof(BurgerMenuView), default(Action<View>), BindingMode.OneWayToSource);
        public Action<View> SetDeviceMenuAction { get => (Action<View>)GetValue(SetDeviceMenuActionProperty); set => SetValue(SetDeviceMenuActionProperty, value); }

        private void SetDeviceMenu(View view)
        {
            (DeviceMenuView.Content as ElasticViewBase)?.OnDisappearing();

            DeviceMenuView.Content = view;

            (DeviceMenuView.Content as ElasticViewBase)?.OnAppearing();
        }

        public static readonly BindableProperty SetMenuHeaderActionProperty = BindableProperty.Create("SetMenuHeaderAction", typeof(Action<View>), typeof(BurgerMenuView), default(Action<View>), BindingMode.OneWayToSource);
        public Action<View> SetMenuHeaderAction { get => (Action<View>)GetValue(SetMenuHeaderActionProperty); set => SetValue(SetMenuHeaderActionProperty, value); }

        private void SetMenuHeader(View view)
        {
            (HeaderContent.Content as ElasticViewBase)?.OnDisappearing();

            HeaderContent.Content = view;
            
            (HeaderContent.Content as ElasticViewBase)?.OnAppearing();
        }

        public static readonly BindableProperty NotifyUserActionProperty = BindableProperty.Create("NotifyUserAction", typeof(Action<bool>), typeof(BurgerMenuView), default(Action<bool>), BindingMode.OneWayToSource);
        public Action<bool> NotifyUserAction { get => (Action<bool>)GetValue(NotifyUserActionProperty); set => SetValue(NotifyUserActionProperty, value); }
        
        private void NotifyUser(bool notify)
        {
        }

        /// <summary>
        /// The change callback is an async lambda passed as a void-returning delegate, so the
        /// setter returns without waiting for the animation to finish.
        /// </summary>
        public static readonly BindableProperty IsMenuOpenProperty = BindableProperty.Create("IsMenuOpen", typeof(bool), typeof(BurgerMenuView), default(bool), BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(async (bindable, oldObj, newObj) => await (bindable as BurgerMenuView).OnMenuStatusChanged()));

        private async Task OnMenuStatusChanged()
        {
            if (IsMenuOpen)
            {
                MenuFrame.IsVisible = true;
                // The binding is removed first so that TranslationX can be set directly. The frame
                // then starts one width to the right and slides in to 0.
                MenuFrame.RemoveBinding(TranslationXProperty);
                MenuFrame.TranslationX = MenuFrame.Width;

                Curtain.Opacity = 0;

                List<Task> animations = new List<Task>()
                {
                    MenuFrame.TranslateTo(0, 0, 300, Easing.CubicOut),
                    Curtain.FadeTo(Parameters.Opacity, 300, Easing.CubicOut),
                };

                // The slide and the fade run together, and the method resumes only after both have
                // finished.
                await Task.WhenAll(animations);
            }
            else
            {
                List<Task> animations = new List<Task>()
                {
                    MenuFrame.TranslateTo(MenuFrame.Width, 0, 300, Easing.CubicOut),
                    Curtain.FadeTo(0, 300, Easing.CubicOut),
                };

                await Task.WhenAll(animations);

                // The frame is hidden only after the slide-out has finished, so the closing
                // animation stays visible.
                MenuFrame.IsVisible = false;
                // This restores the binding that passes Width through MultiplyByConverter with
                // parameter 3, so TranslationX follows the frame's width while the frame is
                // hidden.
                MenuFrame.SetBinding(TranslationXProperty, new Binding("Width", converter: new MultiplyByConverter(), converterParameter: 3, source: MenuFrame));
            }
        }

        /// <summary>
        /// This is the CLR wrapper for IsMenuOpenProperty. Setting it to a different value runs the
        /// same animation callback.
        /// </summary>
        public bool IsMenuOpen { get => (bool)GetValue(IsMenuOpenProperty); set => SetValue(IsMenuOpenProperty, value); }
    }
}
