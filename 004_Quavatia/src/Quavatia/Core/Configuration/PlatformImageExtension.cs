/*
 * XAML markup extension that turns one image path into the form each platform's image loader uses.
 * For "images/logo.png", Android gets "logo", iOS gets "logo.png" and UWP gets
 * "Assets/Images/images/logo.png". Any other platform throws ArgumentOutOfRangeException. The
 * static overload lets code outside XAML get the same mapping.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia
{
    [ContentProperty(nameof(SourceImage))]
    // implementing the IMarkupExtension:
    public class PlatformImageExtension : IMarkupExtension<string>
    {
        public string SourceImage { get; set; }
        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(SourceImage);
        }

        public static string ProvideValue(string sourceImage)
        {
            if (sourceImage is null)
                return null;

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return Path.GetFileNameWithoutExtension(sourceImage);

                case Device.iOS:
                    return Path.GetFileName(sourceImage);

                case Device.UWP:
                    string baseUri = "Assets/Images/";
                    return  $"{baseUri}{sourceImage}" ;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The non-generic interface member forwards to the typed one, so XAML and code get the
        /// same string.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
