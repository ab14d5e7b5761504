/*
 * Parses a bound string into a float using the current culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class StringToFloatConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string or null value keeps this NaN.
            float amount = float.NaN;

            if (value is string)
                float.TryParse((string)value, out amount);

            return amount;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
