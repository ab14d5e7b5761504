/*
 * Formats the bound level as a percentage string, so 85 becomes 85%. The value is neither scaled
 * nor checked, and null gives just the percent sign.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class BatteryLevelConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{value}%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
