/*
 * Translates text by reverse lookup: it finds the resource key whose value in a source culture
 * equals the text, then reads that key in the target culture. When nothing matches it returns the
 * input unchanged. Sentences are tried whole, then split into a bracketed part or into single
 * words.
 */
using Quavatia.Resx;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quavatia.Util
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Resx;

    public static class Translate
    {
        public static string FromTo(string value, CultureInfo from, CultureInfo to) => GetResourceValue(GetResourceKey(value, from), to) ?? value;

        public static string FromCurrentTo(this string value, CultureInfo culture) => GetResourceValue(GetResourceKey(value, App.Localizer.CurrentNeutralCultureInfo), culture) ?? value;

        /// <summary>
        /// The culture argument names the language the value is written in; the result is in the
        /// app's current neutral culture.
        /// </summary>
        public static string ToCurrentLanguage(string value, CultureInfo culture) => GetResourceValue(GetResourceKey(value, culture), null) ?? value;

        public static string SentenceToCurrentLanguage(string sentence, CultureInfo culture)
        {
            var result = "";
            result = ToCurrentLanguage(sentence, culture);
            if (result != sentence) return result;

            //If full sentence was not found (multilanguage app), we continue with each word translation
            result = sentence;

            var match = Match.Empty;
            try
            {
                // Matches text followed by a bracketed part, with ASCII or full-width brackets;
                // for example, "Length (cm)" captures "Length" and "cm". A timeout or error leaves
                // match empty.
                match = Regex.Match(sentence, @"((?:(?:\S|.(?!\(|\（)))+)(?:\(|\s\(|\（)(.+)(?:\)|\）)", RegexOptions.None, TimeSpan.FromSeconds(1));
            }
            catch { }

            if (match.Success)
            {
                foreach (Group group in match.Groups)
                    result = result.Replace(group.Value, ToCurrentLanguage(group.Value, culture));
                return result;
            }

            return Regex.Replace(sentence, @"(\S+)", matchedValue => ToCurrentLanguage(matchedValue.Value, culture));
        }

        /// <summary>
        /// Returns the first key whose value matches exactly, or null.
        /// </summary>
        public static string GetResourceKey(string value, CultureInfo culture) => AppResources.ResourceManager.GetResourceSet(culture, true, true).OfType<DictionaryEntry>().FirstOrDefault(e => e.Value.ToString() == value).Key?.ToString();

        public static string GetResourceValue(string key, CultureInfo culture = null)
        {
            if(culture == null) culture = App.Localizer.CurrentNeutralCultureInfo;
            return key == null ? null : AppResources.ResourceManager.GetString(key, culture);
        }
    }
}
