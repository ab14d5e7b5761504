/*
 * Multi-binding converter that divides bound numbers, each read as a double in invariant culture.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class DivisionMultiConverter : IMultiValueConverter
    {
        #region Public methods

        // The first value divided by each of the others.
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 100, 4 and 5 give 100 / 4 / 5 = 5. A zero divisor gives infinity or NaN
            // rather than an exception, and an empty array throws on values[0].
            return values.Skip(1).Aggregate(System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture),
                (quotient, value) => quotient / System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
