/*
 * Multi-binding converter that gives true only when every value is a boolean true. Nulls and
 * values of other types count as false, and an empty array gives true.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class AllTrueConverter : IMultiValueConverter
    {
        #region Public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.All(value => value is bool input && input);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Sends the same value back to every source binding.
            return targetTypes.Select(type => value).ToArray();
        }

        #endregion
    }
}
