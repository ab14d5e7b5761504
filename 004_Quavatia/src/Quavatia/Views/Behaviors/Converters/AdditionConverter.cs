/*
 * One-way converter that adds the binding parameter to the bound value. Both are read as doubles
 * in invariant culture, so a XAML parameter such as 2.5 parses the same in any locale.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class AdditionConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter counts as 0, while text that is not a number throws
            // FormatException.
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) + System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
