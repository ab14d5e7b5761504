using Quavatia.Resx;
using System;
using System.Globalization;
using System.Linq;

namespace Quavatia
{
    //to choose a culture for which ALL translations are prefarably available.
    //Resources in this way become independent of current Culture at the time of their use
    //(1) initialized by Xamarin Essentials, uses specific culture (en-GB)
    //(2) resources like Resx.AppResources use those settings as fixed translator

    //only culture's Language code (for translation) needed, Region code (for assigning constant string IDs to translations) can be obtained from democulture objects instead
    //it is assumed that constant string identifiers follow US culture
    //(.NET framework ignores client-side regional settings [reference to global search https://docs.microsoft.com/en-us/dotnet/api/system.globalization.cultureinfo.name])

    //culture used by the app is stored in Resx.AppResources.Culture

    //define the culture using a culture string like "en-US", "ICU" culture standard = Language code + "-" + Country/Region code
    public class Localizer
    {
        //holds recently set culture string
        private CultureInfo _CurrentNeutralCultureInfo;
        public CultureInfo CurrentNeutralCultureInfo { get
            {
                // Computed once and cached; a later SetLocale does not refresh it.
                if (_CurrentNeutralCultureInfo == null) _CurrentNeutralCultureInfo = GetCurrentNeutralCultureInfo();
                return _CurrentNeutralCultureInfo;
            }
        }
        /// <summary>
        /// Re-enumerated on every access, so GetCurrentCultureInfo may scan the full list twice.
        /// </summary>
        public static CultureInfo[] AllCultures => CultureInfo.GetCultures(CultureTypes.AllCultures);
        //"Essentials" at this point is already capable of reading locale from the device: to avoid surprises it MUST be initialized BEFORE the app!
        public static Func<PlatformCulture> GetCurrentPlatformCulture { get; set; }
        //hardcoded primary language, default
        public static string DefaultLanguageCode { get; } = "en";
        public static string DefaultRegionCode { get; } = "DE";

        /// <summary>
        /// Sets the thread defaults, the current thread's culture and the resource culture
        /// together, so formatting and translations agree.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = ci;
            Resx.AppResources.Culture = ci;
        }

        //throw exception and propagate if even the default code is bad
        //neutral culture contains localized terms, while other culture often contains information like date, time & currency formatting
        private CultureInfo GetCurrentNeutralCultureInfo()
            { var culture = GetCurrentCultureInfo(); return culture.IsNeutralCulture ? culture : culture.Parent; }

        //called by Xamarin XAML at compiletime
        public CultureInfo GetCurrentCultureInfo()
        {
            //Xamarin Essentials provides platform locale string like "en-US", subsequently converted to "CultureInfo" object
            //CultureString must be supplied by Plugin, TwoLetterLanguageName is ISO format used to identify translations like in "AppResources.en.resx"
            string cultureString = GetCurrentPlatformCulture().CultureString;
            // GetCurrentPlatformCulture must be assigned before this runs, or invoking the null
            // delegate throws.
            string twoLetterLanguageName = GetCurrentPlatformCulture().LanguageCode;
            // An exact name match ("en-US") wins. Otherwise the first listed culture with the same
            // two-letter language is taken, which may be neutral "en" or any "en-XX".
            var culture = AllCultures.FirstOrDefault(c => c.Name.Equals(cultureString)) ??
                AllCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName.Equals(twoLetterLanguageName));
            // Falls back to neutral "en".
            return culture ?? new CultureInfo(DefaultLanguageCode); //in case none available, use default
        }

        public RegionInfo GetCurrentRegionInfo()
        {
            string localeString = GetCurrentPlatformCulture().LocaleCode; //returns the current device's locale
            RegionInfo ri;
            try
            {
                // Throws for unknown names and for neutral names such as "en".
                ri = new RegionInfo(localeString);
            }
            catch
            {
                try //maybe RegionCode was okay but LanguageCode was wrong?
                {
                    // Uses the region of the OS current culture.
                    ri = RegionInfo.CurrentRegion;
                }
                catch //really nothing works?
                {
                    // Last resort, "DE"; an exception here propagates.
                    ri = new RegionInfo(DefaultRegionCode); //initialize with default
                }
            }
            return ri;
        }
    }
}
