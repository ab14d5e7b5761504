/*
 * Colors sensor text by status. A disconnected or disabled sensor gets the disabled color, and
 * every other status gets the normal text color.
 */
using System;
using System.Globalization;
using Quavatia.Models;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class SensorStatusToColorConverter : IValueConverter
    {
        #region Public methods
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SensorStatus sensorStatus)
            {
                switch (sensorStatus)
                {
                    case SensorStatus.Disconnected:
                        return Colors.Disabled;

                    case SensorStatus.Disabled:
                        return Colors.Disabled;

                    default:
                        // Any status not named above, including one added later, falls into the
                        // normal text color.
                        return Colors.Text;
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
