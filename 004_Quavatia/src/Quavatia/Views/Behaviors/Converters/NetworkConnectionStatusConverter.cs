/*
 * Maps a NetworkConnectionStatus to its localized status text. Online, Offline and Unknown reuse
 * the same resource strings as the device connection status, and Provisioning has its own.
 */
using System;
using System.Globalization;
using Quavatia.Models;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class NetworkConnectionStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed NetworkConnectionStatus or the cast throws.
            switch ((NetworkConnectionStatus)value)
            {
                case NetworkConnectionStatus.Online:
                {
                    return AppResources.ConnectionStatusOnline;
                }

                case NetworkConnectionStatus.Offline:
                {
                    return AppResources.ConnectionStatusOffline;
                }

                case NetworkConnectionStatus.Provisioning:
                {
                    return AppResources.ConnectionStatusProvisioning;
                }

                case NetworkConnectionStatus.Unknown:
                {
                    return AppResources.ConnectionStatusUnknown;
                }

                default:
                {
                    // Any status value without a case here throws a plain Exception, so a new enum
                    // value needs a case of its own.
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
