/*
 * Looks up the icon glyph for a unit label. The label is matched against the localized unit names,
 * and a label with no entry gets an empty string, so no icon is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;
using Quavatia.Util;

namespace Quavatia.Converters
{
    public class UnitLabelToIconConverter : IValueConverter
    {
        #region Private fields
        
        /// <summary>
        /// The keys are read from the resources once, when the type is first used, so labels are
        /// matched against the culture active at that time. If two unit names resolved to the same
        /// text, the initializer would throw on the duplicate key.
        /// </summary>
        private static Dictionary<string, string> UnitToIconString = new Dictionary<string, string>()
        {
            {AppResources.Microstrains    , CustomIcons.MicroStrain},
            {AppResources.Kilonewtons     , CustomIcons.KN},
            {AppResources.Tons            , CustomIcons.Tons},
            {AppResources.TonsUS          , CustomIcons.TonsUS},
            {AppResources.TonsUK          , CustomIcons.TonsUK}
        };

        #endregion

        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unitName = value as string;
            // The lookup is exact and case-sensitive. A null or non-string value, or a name not in
            // the table, falls through to the empty string.
            if (unitName != null && UnitToIconString.ContainsKey(unitName))
                return UnitToIconString[unitName];
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
