/*
 * Shows a battery level in red when it is low and in black otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class BatteryLevelToColorConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed byte. The threshold is strict, so 19 is red and 20 is
            // black.
            return (byte)value < 20
                ? Color.Red
                : Color.Black;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
