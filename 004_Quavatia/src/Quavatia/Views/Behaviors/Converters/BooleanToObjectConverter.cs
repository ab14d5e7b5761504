/*
 * Selects the first element of a two-element array parameter for true and the second for false.
 * Any element type can be used.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class BooleanToObjectConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool value, a parameter that is not an array, or an array whose length is not
            // 2 gives null.
            if (value is bool && parameter is Array array && array.Length == 2)
            {
                return (bool)value ? array.GetValue(0) : array.GetValue(1);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
