/*
 * Negates a bound bool, the same way in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class NotConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives false; false, null or a value of any other type all give
            // true, and ConvertBack follows the same rule.
            return !(value is bool input && input);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool input && input);
        }

        #endregion
    }
}
