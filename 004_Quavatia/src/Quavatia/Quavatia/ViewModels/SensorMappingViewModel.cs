/*
 * Popup that asks the user to map the selected sensor. Yes runs the MapSensor delegate set by the
 * caller and keeps the popup open only when it fails. Cancel, or a touch outside the popup, clears
 * the selection, closes the popup and calls CancelMapping. The instruction message is rebuilt
 * whenever the selection changes.
 */
using Quavatia.ViewModels;
using System;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.ViewModels.Sensor.Interfaces;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class SensorMappingViewModel : DialogPopupViewModel
    {
        public SensorMappingViewModel()
        {
            CancelOnCurtainTouch = true;
            // Yes can run only while no message is shown. MapSensor must be set and SelectedModel
            // non-null before it runs; Error is cleared first so an earlier failure is not shown
            // during the new attempt.
            YesCommand = new Command(async () =>
            {
                Error = false;
                UpdateMessage();
                IsMessageVisible = true;
                Error = !(await MapSensor(SelectedModel.Sensor));
                IsMessageVisible = false;
                // Success closes the popup; failure keeps it open with Error set.
                IsVisible = Error;
            }, () => !IsMessageVisible);
            CancelCommand = new Command(() =>
            {
                SelectedModel = null;
                IsVisible = false;
                IsMessageVisible = false;
                CancelMapping?.Invoke();
            }, () => true);
            TitleText = AppResources.MapSensor;
            UpdateMessage();
            ErrorText = AppResources.MappingFailed;
            YesText = AppResources.Map;
            CancelText = AppResources.Cancel;
            MessageTextAlignment = TextAlignment.Start;
            IsBusy = false;
            IsMessageVisible = false;
        }
        public Func<SensorModelBase, Task<bool>> MapSensor { get; set; }
        public Action CancelMapping { get; set; }
        ISensorViewModel _SelectedSensor;
        public ISensorViewModel SelectedModel
        {
            get => _SelectedSensor;
            set
            {
                if (value != _SelectedSensor)
                {
                    _SelectedSensor = value;
                    OnPropertyChanged(nameof(SelectedModel));
                    UpdateMessage();
                }
            }
        }
        /// <summary>
        /// Falls back to the placeholder text when nothing is selected.
        /// </summary>
        public string SelectedSensorString => $"{AppResources.SensorLabel} {SelectedModel?.Label ?? AppResources.Placeholder}";
        private void UpdateMessage()
        {
            MessageText = $"{AppResources.MappingInstructions1} {SelectedSensorString}\n{AppResources.MappingInstructions2}\n{AppResources.MappingInstructions3}";
        }

        protected override Task OnCurtainTouched()
        {
            CancelCommand?.Execute(null);
            return base.OnCurtainTouched();
        }
    }
}
