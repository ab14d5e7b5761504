/*
 * Picks one of two numbers from a comma-separated converter parameter, using the first for true
 * and the second for false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class BoolToDoubleConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool input && parameter is string strings)
            {
                string[] doubleArray = strings.Split(',');
                // Both numbers are parsed with en-US formatting, so "0.5,1" always means 0.5 and 1
                // whatever the device culture. True yields 0.5 here. A parameter with no comma
                // fails when indexing the second entry.
                double double1 = double.Parse(doubleArray[0], new CultureInfo("en-US").NumberFormat);
                double double2 = double.Parse(doubleArray[1], new CultureInfo("en-US").NumberFormat);
                return input ? double1 : double2;
            }

            // Returns null for a non-bool value or a non-string parameter.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
