/*
 * Colors a progress value with the success color once it reaches 100 and with the accent color
 * before that.
 */
using System;
using System.Globalization;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class ProgressToColorConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // The match needs a boxed int equal to exactly 100. A double 100.0, a long, or a
                // value over 100 all get the accent color.
                case int progress when progress == 100:
                    return Colors.Success;
                default:
                    return Colors.Accent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
