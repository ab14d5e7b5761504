/*
 * Maps a bound angle to an arrow direction of BendingBeamAnimation by its sign alone.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using static Quavatia.CustomControls.BendingBeamAnimation;

namespace Quavatia.Converters
{
    internal class AngleDirectionConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Strings are parsed in the current culture, and a null value reads as 0, giving None.
            double angle = System.Convert.ToDouble(value);

            // Example: 0.3 gives Up, -12 gives Down, and exactly 0 gives None.
            if (angle > 0)
                return Direction.Up;
            if (angle < 0)
                return Direction.Down;
            return Direction.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
