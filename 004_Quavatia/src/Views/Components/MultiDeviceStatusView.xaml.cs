/*
 * Hosts a device image and an info stack in a Grid that relayouts itself on request and keeps a
 * sync icon spinning while the view has a platform renderer. The ImageSource string is turned into
 * the image's source whenever it changes. Rearrange picks a stacked or side-by-side layout from
 * the app viewport shape, and Resize scales the labels from the shared medium font size. The spin
 * animation and the elastic behavior are reset each time a renderer is attached.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDeviceStatusView : Grid, IElasticView
    {
        /// <summary>
        /// The string goes through PlatformImageExtension.ProvideValue before it is assigned to
        /// DeviceImage, so callers bind a plain name or path rather than an ImageSource.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(MultiDeviceStatusView), default(string), BindingMode.OneWay,
                                                                                                propertyChanged: (bindable, oldValue, newValue) =>
                                                                                                {
                                                                                                    (bindable as MultiDeviceStatusView).DeviceImage.Source = PlatformImageExtension.ProvideValue(newValue as string);
                                                                                                });

        public string ImageSource
        {
            set => SetValue(ImageSourceProperty, value);
            get => (string)GetValue(ImageSourceProperty);
        }

        public MultiDeviceStatusView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The Renderer property change marks the view being attached to or detached from its
            // platform renderer, so animation work starts or stops here.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<Util.IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Aborting first means a reattach restarts the named animation rather than
                    // stacking a second copy of it.
                    this.AbortAnimation("SyncIconAnimation");
                    SyncIconAnimation();
                    // Any existing ElasticViewBehavior instances are removed before one fresh
                    // instance is added, so repeated attaches leave exactly one.
                    var behaviors = Behaviors.Where(bh => bh is Behaviors.ElasticViewBehavior).ToList();
                    foreach (var bh in behaviors) Behaviors.Remove(bh);
                    Behaviors.Add(new Behaviors.ElasticViewBehavior());
                }
                else
                {
                    this.AbortAnimation("SyncIconAnimation");
                }
            }
        }

        public void Rearrange()
        {
            // Portrait and Landscape shapes share the stacked layout, and only Wide places the
            // image and info side by side. Any other shape leaves the grid unchanged.
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                case Util.Rectangle.Orientation.Landscape:
                    Portrait();
                    break;
                case Util.Rectangle.Orientation.Wide:
                    Landscape();
                    break;
            }
        }

        void Portrait()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            // The image row takes all remaining height, while the info row sizes to its content.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            SetRow(DeviceImage, 0);
            SetColumn(DeviceImage, 0);
            SetRow(InfoStack, 1);
            SetColumn(InfoStack, 0);
        }

        void Landscape()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            // Two equal star columns split the width in half between image and info.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            SetRow(DeviceImage, 0);
            SetColumn(DeviceImage, 0);
            SetRow(InfoStack, 0);
            SetColumn(InfoStack, 1);
        }

        public void Resize()
        {
            DeviceName.FontSize = Styles.Parameters.FontSizeMedium * 0.8f;
            // The status label uses 0.48 of the medium size. For a medium size of 20, DeviceName
            // gets 16 and StatusLabel gets 9.6.
            StatusLabel.FontSize = Styles.Parameters.FontSizeMedium * 0.8f * 0.6f;
            StatusLabel.Margin = new Thickness(StatusLabel.CharacterSpacing, 0, 0, 0);
        }

        void SyncIconAnimation()
        {
            Animation animation = new Animation();
            // Rotation runs from 360 down to 0 and is only applied while the icon is visible.
            animation.Add(0, 1, new Animation(v => { if (SyncIcon.IsVisible) SyncIcon.Rotation = v; }, 360, 0));
            // Each cycle lasts 1000 ms at a 5 ms frame rate and repeats until aborted by name.
            animation.Commit(this, "SyncIconAnimation", 5, 1000, repeat: () => true);
        }
    }
}
