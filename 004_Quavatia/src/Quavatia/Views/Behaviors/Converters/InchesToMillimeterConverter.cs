/*
 * Two-way length converter between inches on the source side and millimetres on the target side,
 * using the exact factor 25.4.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    /// <summary>A length in inches to millimetres, and back.</summary>
    public class InchesToMillimeterConverter : IValueConverter
    {
        const double MillimetresPerInch = 25.4;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 2 inches gives 50.8 mm, and ConvertBack turns 50.8 back into 2. Both
            // directions parse in invariant culture, and null reads as 0.
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * MillimetresPerInch;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / MillimetresPerInch;
        }
    }
}
