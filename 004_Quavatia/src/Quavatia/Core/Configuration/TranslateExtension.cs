using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Quavatia.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Must match the base name of the embedded AppResources resources, or every lookup misses.
        /// </summary>
        const string ResourceId = "Quavatia.Resx.AppResources";

        /// <summary>
        /// This is the Text that is passed from xaml as the ID of the resource for translation
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Created once on first use and shared by all instances.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(
        () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        readonly CultureInfo ci = null;

        /// <summary>
        /// Constructor is used to get the current culture for the device and store it for future translation
        /// </summary>
        public TranslateExtension()
        {
            if ((Device.RuntimePlatform == "iOS") || (Device.RuntimePlatform == "Android"))
            {
                // On other platforms ci stays null, and ResourceManager then resolves against the
                // current UI culture.
                ci = App.Localizer.CurrentNeutralCultureInfo; 
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            var translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                // A missing key shows the key itself, so untranslated entries remain visible
                // rather than blank.
                translation = Text;
            }
            return translation;
        }
    }
}
