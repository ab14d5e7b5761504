/*
 * Maps a highlight flag to a frame style: the highlighted style for true and the invisible style
 * for false.
 */
using System;
using System.Globalization;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class IsHighlightedToFrameStyleConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                var isHighlighted = (bool)value;
                if (isHighlighted)
                    return FrameStyles.Hilighted;
                return FrameStyles.Invisible;
            }

            // Any non-bool value, null included, throws instead of falling back to a style.
            throw new Exception("Unknown Sensor State");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
