/*
 * Turns a battery level byte into the star width of the empty part of a battery bar, which is the
 * share left over from 100.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class BatteryBarWhitespaceConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed byte or the unboxing cast throws. A level of 30 gives a
            // width of 70*.
            int batteryPercentage = 100 - (byte)value;

            // A level above 100 makes this negative, and null is returned instead of a GridLength.
            if (batteryPercentage >= 0)
            {
                return new GridLength(batteryPercentage, GridUnitType.Star);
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
