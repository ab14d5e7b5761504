/*
 * Turns a byte battery level into a star-sized grid length. Example: a level of 60 gives 60*, so
 * the column takes 60 parts of the star space.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class BatteryBarWidthConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs an actual byte, so an int value throws InvalidCastException and null
            // throws.
            return new GridLength((byte)value, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
