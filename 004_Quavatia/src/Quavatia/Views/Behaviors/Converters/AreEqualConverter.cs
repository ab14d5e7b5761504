using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class AreEqualConverter : IMultiValueConverter
    {
        #region Public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(values[0], values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Reached from the TwoWay AllTrueConverter binding in QETieBarView: nothing to give back.
            return null;
        }

        #endregion
    }
}
