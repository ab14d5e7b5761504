// Stand-in for FFImageLoading.Forms: CachedImage.
// A view that shows an image source; loading, caching and downsampling are the platform renderer's work, which
// reads the options set here. Nothing is drawn here.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource),
            typeof(CachedImage), null);

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize),
            typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty DownsampleUseDipUnitsProperty = BindableProperty.Create(nameof(DownsampleUseDipUnits),
            typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty BitmapOptimizationsProperty = BindableProperty.Create(nameof(BitmapOptimizations),
            typeof(bool?), typeof(CachedImage), null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        public bool DownsampleUseDipUnits
        {
            get { return (bool)GetValue(DownsampleUseDipUnitsProperty); }
            set { SetValue(DownsampleUseDipUnitsProperty, value); }
        }

        /// <summary>Null leaves the choice to the global configuration.</summary>
        public bool? BitmapOptimizations
        {
            get { return (bool?)GetValue(BitmapOptimizationsProperty); }
            set { SetValue(BitmapOptimizationsProperty, value); }
        }
    }
}
