/*
 * Holds the observable state of one burst run: the phase, a progress message and the requested
 * length. It also exposes flags derived from the phase for binding.
 */
using Quavatia.Resx;

#nullable enable
namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    public class BurstStatus : ViewModelBase
    {
        /// <summary>
        /// The phases in run order. Finished and Idle both count as not ongoing.
        /// </summary>
        public enum BurstProcessStatus
        {
            Idle = default,
            Acquiring,
            Retrieving,
            Plotting,
            Finished
        }

        BurstProcessStatus _Status = BurstProcessStatus.Idle;

        string? _StatusMessage;

        /// <summary>
        /// The derived flags have no setters of their own, so this setter raises their change
        /// notices. Setting the same phase again raises nothing.
        /// </summary>
        public BurstProcessStatus Status
        {
            get => _Status;
            set
            {
                if (value != _Status)
                {
                    _Status = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsRetrieving));
                    OnPropertyChanged(nameof(IsIdle));
                    OnPropertyChanged(nameof(IsOngoing));
                }
            }
        }

        public string? StatusMessage
        {
            get => _StatusMessage;
            set
            {
                if (value != _StatusMessage)
                {
                    _StatusMessage = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Seconds. It is set by the chart view model before acquiring and raises no change notice.
        /// </summary>
        public int BurstLength { get; set; }

        public bool IsRetrieving => Status == BurstProcessStatus.Retrieving;

        public bool IsIdle => Status == BurstProcessStatus.Idle;

        /// <summary>
        /// True for Acquiring, Retrieving and Plotting.
        /// </summary>
        public bool IsOngoing =>
            Status switch
            {
                BurstProcessStatus.Idle => false,
                BurstProcessStatus.Finished => false,
                _ => true
            };

        public void Update(BurstProcessStatus newStatus) => Status = newStatus;

        /// <summary>
        /// Sets the phase and a progress message filled with the sensor index and total from the
        /// resource format.
        /// </summary>
        public void Update(BurstProcessStatus newStatus, int currentSensorIndex, int totalAmountSensors)
        {
            Status = newStatus;
            StatusMessage = string.Format(AppResources.FetchingBurstMeasurements, currentSensorIndex, totalAmountSensors);
        }
    }
}
