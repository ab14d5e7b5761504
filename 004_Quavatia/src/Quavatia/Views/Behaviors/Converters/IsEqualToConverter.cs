/*
 * Reports whether the bound value equals the converter parameter, for one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class IsEqualToConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals is type-sensitive: a boxed int 1 against a string "1" parameter gives
            // false, and two nulls give true.
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
