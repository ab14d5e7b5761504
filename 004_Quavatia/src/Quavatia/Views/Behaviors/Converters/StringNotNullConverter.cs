/*
 * Shows a bound string as it is, and the localized placeholder in its place otherwise.
 */
using System;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class StringNotNullConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast also turns non-string values, such as a number, into null, so they show
            // the placeholder too; an empty string passes through unchanged.
            return value as string ?? AppResources.Placeholder;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
