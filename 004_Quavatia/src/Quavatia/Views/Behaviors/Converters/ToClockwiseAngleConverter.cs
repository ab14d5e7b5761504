/*
 * Flips the sign of an angle so that it turns the other way, then optionally adds an offset passed
 * as the parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class ToClockwiseAngleConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double angle = System.Convert.ToDouble(value);

            double result = -angle;
            if (parameter != null)
            {
                // For example, a value of 30 with a parameter of 90 gives -30 + 90 = 60.
                result += System.Convert.ToDouble(parameter);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
