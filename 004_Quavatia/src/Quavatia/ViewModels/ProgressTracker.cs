/*
 * Holds observable progress state for a task: an overall status, a percentage, a message and one
 * status per segment. Assigning SegmentCount rebuilds SegmentsStatus with every segment set to
 * Standby. The Update overloads set the status and message together, and one of them also sets the
 * percentage.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class ProgressTracker: ViewModelBase
    {
        /// <summary>
        /// The numeric values are explicit, so they stay fixed if members are reordered.
        /// </summary>
        public enum ProgressStatus
        {
            Standby = 0,
            Running = 1,
            Failed = 2,
            Completed = 3
        }
        private ProgressStatus _Status;

        public ProgressStatus Status
        {
            get => _Status;
            set
            {
                if (value == _Status)
                {
                    return;
                }
                _Status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private double _Percentage;

        public double Percentage
        {
            get => _Percentage;
            set
            {
                if (value == _Percentage)
                {
                    return;
                }
                _Percentage = value;
                OnPropertyChanged(nameof(Percentage));
            }
        }

        private string _ProgressMessage;

        public string ProgressMessage
        {
            get => _ProgressMessage;
            set
            {
                if (value == _ProgressMessage)
                {
                    return;
                }
                _ProgressMessage = value;
                OnPropertyChanged(nameof(ProgressMessage));
            }
        }

        /// <summary>
        /// Starts at 1, but SegmentsStatus stays null until SegmentCount is assigned.
        /// </summary>
        private int _SegmentCount = 1;

        
        public int SegmentCount
        {
            get => _SegmentCount;
            set 
            {
                // There is no equality check here, so assigning the same count still replaces the
                // collection and resets every segment; for example, a count of 3 yields Standby,
                // Standby, Standby, and zero or a negative count yields an empty collection.
                this._SegmentCount = value;
                SegmentsStatus = new ObservableCollection<ProgressStatus>();
                for (int i = 0; i < SegmentCount; ++i)
                {
                    SegmentsStatus.Add(ProgressStatus.Standby);
                }
                OnPropertyChanged(nameof(SegmentCount));
            }
        }

        private ObservableCollection<ProgressStatus> _SegmentsStatus;
        public ObservableCollection<ProgressStatus> SegmentsStatus
        {
            get => _SegmentsStatus;
            set
            {
                if (value == _SegmentsStatus)
                {
                    return;
                }
                _SegmentsStatus = value;
                OnPropertyChanged(nameof(SegmentsStatus));
            }
        }

        /// <summary>
        /// The percentage is left unchanged by this overload.
        /// </summary>
        public void Update(ProgressStatus status, string message)
        {
            Status = status;
            ProgressMessage = message;
        }

        public void Update(ProgressStatus status, string message, double percentage)
        {
            Status = status;
            ProgressMessage = message;
            Percentage = percentage;
        }


    }
}
