/*
 * Turns a bound status into a bool that is true only for StatusEnum.Discharging, for one-way
 * bindings; ConvertBack throws.
 */
using System;
using System.Globalization;
using Quavatia.Models.Sensors.Interfaces;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class IsDischargingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is StatusEnum status)
            {
                return status == StatusEnum.Discharging;
            }

            // Null, or a value that is not a StatusEnum, also gives false, so the target always
            // gets a plain bool.
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
