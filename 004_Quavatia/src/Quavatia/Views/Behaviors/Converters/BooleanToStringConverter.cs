/*
 * Picks one of two strings from a comma-separated parameter, using the first for true and the
 * second for false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class BooleanToStringConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool input && parameter is string strings)
            {
                // With "On,Off", true gives "On". Neither text can contain a comma, any entries
                // after the second are ignored, and a parameter with no comma fails on the second
                // index.
                string[] stringArray = strings.Split(',');
                string string1 = stringArray[0];
                string string2 = stringArray[1];
                return input ? string1 : string2;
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
