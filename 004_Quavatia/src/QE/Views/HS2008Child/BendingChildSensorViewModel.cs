using Quavatia.Models;
using Syncfusion.SfCarousel.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    /// <summary>
    /// Sensor view model.
    /// </summary>
    public class BendingChildSensorViewModel : QE2008SensorViewModel
    {
        private double _DefaultAngle;
        private bool _PinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BendingChildSensorViewModel"/> class.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        public BendingChildSensorViewModel(SensorModelBase sensor) : base(sensor) { }

        /// <summary>
        /// Gets or sets the associated view.
        /// </summary>
        /// <value>
        /// The associated view.
        /// </value>
        public View AssociatedView { get; set; }

        /// <summary>
        /// Gets the pinned value.
        /// </summary>
        /// <value>
        /// The pinned value.
        /// </value>
        public PopupViewModelBase PinnedValue { get; } = new PopupViewModelBase
            {CurtainStyle = Styles.BoxViewStyles.InvisibleAndInputTransparentCurtain, CancelOnCurtainTouch = false};

        /// <summary>
        /// Gets or sets the default angle.
        /// </summary>
        /// <value>
        /// The default angle.
        /// </value>
        public double DefaultAngle
        {
            get => _DefaultAngle;
            set
            {
                // Exact double comparison: assigning the same angle raises no change notification.
                if (value == _DefaultAngle)
                    return;
                _DefaultAngle = value;
                OnPropertyChanged(nameof(DefaultAngle));
            }
        }


        public bool PinValue
        {
            get => _PinValue;
            set
            {
                if (value == _PinValue)
                    return;
                _PinValue = value;
                // Clearing the pin hides the popup. Setting it to true does not show it here.
                if (!_PinValue)
                    PinnedValue.IsVisible = false;
                OnPropertyChanged(nameof(PinValue));
            }
        }
    }
}
