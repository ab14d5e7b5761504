/*
 * Maps a ConnectionStatus to its localized status text, with one resource string for each of the
 * five handled values.
 */
using System;
using System.Globalization;
using DalroVex;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class ConnectionStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ConnectionStatus. Any other type makes the cast throw
            // before the switch runs.
            switch ((ConnectionStatus)value)
            {
                case ConnectionStatus.StartingUp:
                {
                    return AppResources.ConnectionStatusStartingUp;
                }

                case ConnectionStatus.Online:
                {
                    return AppResources.ConnectionStatusOnline;
                }

                case ConnectionStatus.ShuttingDown:
                {
                    return AppResources.ConnectionStatusShuttingDown;
                }

                case ConnectionStatus.Offline:
                {
                    return AppResources.ConnectionStatusOffline;
                }

                // Unknown is an explicit status with its own text. It is not the fallback for
                // values that have no case.
                case ConnectionStatus.Unknown:
                {
                    return AppResources.ConnectionStatusUnknown;
                }

                default:
                {
                    // Any status value without a case here throws a plain Exception, so a status
                    // added to the enum needs its own case and resource string.
                    throw new Exception("Unknown connection status");
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
