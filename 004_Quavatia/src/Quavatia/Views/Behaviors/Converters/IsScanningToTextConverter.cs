/*
 * Gives the localized text for the list header: the scanning text while a scan runs and the
 * pull-to-refresh hint otherwise.
 */
using System;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class IsScanningToTextConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                var isScanning = (bool)value;
                if (isScanning)
                    return AppResources.Scanning;
                return AppResources.PullToRefresh;
            }
            else
            {
                // Any non-bool value, null included, throws an ArgumentException.
                throw new ArgumentException("Not a Boolean");
            }


        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
