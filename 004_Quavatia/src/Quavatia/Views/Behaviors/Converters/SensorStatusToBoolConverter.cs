/*
 * Reports whether a sensor is usable enough to count as on: false only when it is disconnected.
 */
using System;
using System.Globalization;
using Quavatia.Models;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class SensorStatusToBoolConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SensorStatus sensorStatus)
            {
                switch (sensorStatus)
                {
                    case SensorStatus.Disconnected:
                        return false;

                    // Every other SensorStatus, including any added later, gives true.
                    default:
                        return true;
                }
            }

            // A value that is not a SensorStatus, null included, throws.
            throw new Exception("Unknown Sensor State");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
