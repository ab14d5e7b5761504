/*
 * Chooses between two colors for a boolean. The parameter is either a comma-separated pair of hex
 * strings or a Color array holding exactly two colors, with the first used for true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class BooleanToColorConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool input = (bool)value;
                if (parameter is string color)
                {
                    // With "#00FF00,#FF0000", true gives green and false gives red. Both entries
                    // go through Color.FromHex, and a parameter with no comma fails on the second
                    // index.
                    string[] colors = color.Split(',');
                    Color firstColor = Color.FromHex(colors[0]);
                    Color secondColor = Color.FromHex(colors[1]);
                    return input ? firstColor : secondColor;
                }
                if (parameter is Color[] colorArray)
                {
                    // An array of any other length falls through to null.
                    if (colorArray.Length == 2)
                    {
                        return input ? colorArray[0] : colorArray[1];
                    }
                }
            }

            // Also reached when the value is not a bool or the parameter has neither accepted
            // form.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
