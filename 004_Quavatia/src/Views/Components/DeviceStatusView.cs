/*
 * Lays out the header as a two-row Grid: the picture fills the star-sized first row, and the
 * auto-sized second row holds the name above a line of dot, status text and battery. The picture
 * does not come from a binding: whoever sets ImageSource drives the Image through the property's
 * change callback. The battery gets its own view model as context, so its visibility is bound back
 * to this view's context explicitly.
 */
using Quavatia.Converters;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views
{
    /// <summary>
    /// Menu header of a stand-alone device (BindingContext: its device view model):
    /// the device picture, its name, and an online dot with the connection status and the battery.
    /// </summary>
    public class DeviceStatusView : Grid
    {
        /// <summary>
        /// The callback runs on each change of the value and passes the string through
        /// PlatformImageExtension.ProvideValue into DeviceImage; setting the same string again runs
        /// nothing, and until the first set the image has no source.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(DeviceStatusView), default(string), BindingMode.OneWay,
                                                                                                propertyChanged: (bindable, oldValue, newValue) =>
                                                                                                {
                                                                                                    (bindable as DeviceStatusView).DeviceImage.Source = PlatformImageExtension.ProvideValue(newValue as string);
                                                                                                });

        public string ImageSource
        {
            set => SetValue(ImageSourceProperty, value);
            get => (string)GetValue(ImageSourceProperty);
        }

        /// <summary>
        /// This is an instance field initializer, so the image exists before the constructor runs
        /// and before any ImageSource change callback can reach it.
        /// </summary>
        readonly Image DeviceImage = new Image
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Aspect = Aspect.AspectFit
        };

        public DeviceStatusView()
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Row 0 takes all the height the info row leaves: in a 200-unit-high header whose info
            // stack measures 50, the picture gets 150.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            var deviceName = new AFLabel
            {
                AutoFit = true,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.Text
            };
            // Name is a storage model, so the label binds to its Value rather than to Name itself.
            deviceName.SetBinding(Label.TextProperty, "Name.Value");

            var onlineDot = new Label
            {
                Text = "\uF111",
                FontFamily = "FontAwesomeSolid",
                VerticalOptions = LayoutOptions.Center
            };
            // The parameter is a comma-separated pair of color strings that
            // BooleanToColorConverter chooses between by IsOnline.
            onlineDot.SetBinding(Label.TextColorProperty, new Binding("IsOnline", converter: new BooleanToColorConverter(), converterParameter: "#008000,#d9d8d9"));

            var statusLabel = new Label
            {
                TextColor = Colors.Text,
                VerticalOptions = LayoutOptions.Center
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("ConnectionStatus", converter: new ConnectionStatusConverter()));

            var battery = new BatteryView
            {
                VerticalOptions = LayoutOptions.Center
            };
            battery.SetBinding(BindingContextProperty, "BatteryViewModel");
            // source: this is needed because the battery's own context is BatteryViewModel; the
            // path goes through this view's BindingContext to read ShowBatteryStatus from the
            // device view model.
            battery.SetBinding(IsVisibleProperty, new Binding("BindingContext.ShowBatteryStatus", source: this));

            var infoStack = new StackLayout
            {
                Spacing = 1,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    deviceName,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children = { onlineDot, statusLabel, battery }
                    }
                }
            };

            // Only the info stack is moved; DeviceImage keeps the default row 0.
            SetRow(infoStack, 1);
            Children.Add(DeviceImage);
            Children.Add(infoStack);
        }
    }
}
