/*
 * Multiplies every bound value of a MultiBinding together as a double, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class MultiplicationMultiConverter : IMultiValueConverter
    {
        #region Public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Aggregate(1.0, (product, value) => product * System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
