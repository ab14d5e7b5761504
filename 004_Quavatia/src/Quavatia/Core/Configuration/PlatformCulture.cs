/*
 * Splits a platform culture string into language and locale codes, using '_' on Android and '-' on
 * iOS and UWP. It rejoins them with a dash: on Android "pt_BR" gives LanguageCode "pt", LocaleCode
 * "BR" and CultureString "pt-BR".
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Quavatia
{
    public class PlatformCulture
    {
        public string LanguageCode { get; private set; } = Localizer.DefaultLanguageCode;
        public string LocaleCode { get; private set; } = "";
        /// <summary>
        /// A null or empty string keeps the defaults. A platform missing from Separators makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
                return;

            string[] parts = platformCultureString.Split(Separators[Device.RuntimePlatform]);
            LanguageCode = parts[0];

            if (parts.Length > 1)
                LocaleCode = parts[1];
        }

        public static Dictionary<string, char> Separators { get; } = new Dictionary<string, char>
        {
            {"Android", '_' },
            {"iOS", '-'},
            {"UWP", '-'},
        };

        public string CultureString => 
            LanguageCode + "-" + LocaleCode;

        public string DotNetLanguage
        {
            get
            {
                return CultureString;
            }
        }
    }
}
