/*
 * Colors a progress display by its ProgressStatus: success when completed, error when failed and
 * info otherwise.
 */
using System;
using System.Globalization;
using Quavatia.Styles;
using Quavatia.ViewModels;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class DFUStatusToColorConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ProgressTracker.ProgressStatus or the cast throws.
            var progressStatus = (ProgressTracker.ProgressStatus)value;
            switch (progressStatus)
            {
                case ProgressTracker.ProgressStatus.Running:
                    // Running falls through to the shared info color below, the same result as any
                    // status without a case.
                    break;
                case ProgressTracker.ProgressStatus.Completed:
                    return Colors.Success;
                case ProgressTracker.ProgressStatus.Failed:
                    return Colors.Error;
            }
            return Colors.Info;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
