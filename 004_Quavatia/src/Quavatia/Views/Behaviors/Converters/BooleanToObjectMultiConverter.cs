/*
 * Chooses between two bound values using a bound boolean: a true values[0] returns values[1], and
 * a false one returns values[2].
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class BooleanToObjectMultiConverter : IMultiValueConverter
    {
        #region Public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of values, or a first value that is not a boolean, gives null
            // instead of throwing.
            if (values.Length == 3 && values[0] is bool input)
            {
                return input ? values[1] : values[2];
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
