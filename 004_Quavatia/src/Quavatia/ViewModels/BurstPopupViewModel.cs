/*
 * Drives the burst-acquisition popup. The info command swaps the app popup content for an
 * explanation dialog. The fire command swaps it for a burst control view bound to this same view
 * model, then awaits the caller-supplied FireAcquisitionAction with the picked length in seconds,
 * and hides the popup once that finishes. Firing is allowed only while CanFireBurst is true, and
 * both that flag and the length picker re-query the command when they change. While Status reports
 * an ongoing burst, curtain touches are ignored, so the popup cannot be dismissed mid-acquisition.
 */
using System.Threading.Tasks;
using Quavatia.CustomControls;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Quavatia.Views;
using Quavatia.Views.Components.ChartComponents;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    class BurstPopupViewModel : PopupViewModelBase
    {
        public BurstPopupViewModel()
        {
            ShowBurstExplanation = new Command(OnBurstAcquisitionInfoCommand);
            FireAcquisitionCommand = new Command(OnStartBurstAcquisitionCommand, CanFireExecute);
            // The burst length in seconds.
            BurstLengthSetting = new PickerSetting<int>(1)
            {
                Options = new System.Collections.ObjectModel.ObservableCollection<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 },
                IsEnabled = true,
                OnValueUpdated = OnBurstLengthUpdated
            };
        }

        public Command ShowBurstExplanation { get; }
        public Command FireAcquisitionCommand { get; }
        /// <summary>
        /// Supplied by the owner and invoked with the burst length in seconds; its bool result is
        /// not inspected here.
        /// </summary>
        public System.Func<int, Task<bool>> FireAcquisitionAction { get; set; } 

        public PickerSetting<int> BurstLengthSetting { get; set; }
        int BurstLength => BurstLengthSetting.SettingValue;


        BurstStatus _Status;
        public BurstStatus Status
        {
            get => _Status;
            set
            {
                if (value != _Status)
                {
                    _Status = value;
                    OnPropertyChanged();
                }
            }
        }

        protected override Task OnCurtainTouched()
        {
            // Status is read without a null check, so it must be assigned before the curtain can
            // be touched.
            if(Status.IsOngoing)
                return Task.CompletedTask;
            return base.OnCurtainTouched();
        }

        bool _CanFireBurst;
        public bool CanFireBurst
        {
            get => _CanFireBurst;
            set
            {
                if (value != _CanFireBurst)
                {
                    _CanFireBurst = value;
                    OnPropertyChanged();
                    // Re-querying makes bound buttons pick up the new enabled state at once.
                    FireAcquisitionCommand?.ChangeCanExecute();
                }
            }
        }

        void OnBurstLengthUpdated(int value)
        {
            // Re-queries the fire command whenever the length changes, so bound controls refresh
            // their enabled state.
            FireAcquisitionCommand?.ChangeCanExecute();
        }

        void OnBurstAcquisitionInfoCommand()
        {
            App.AppModel.SetAppPopupContentAction(new DialogPopupContent()
            {
                BindingContext = new DialogPopupViewModel()
                {
                    CancelOnCurtainTouch = true,
                    MessageText = Quavatia.Resx.AppResources.BurstAcquisitionExplanation,
                    TitleText = Quavatia.Resx.AppResources.BurstAcquisitionTitle,
                },
                CustomContent = new BurstAnimation()
            }, null, false);

            // The curtain style is set after the content swap; the blue curtain backs the
            // explanation dialog.
            CurtainStyle = BoxViewStyles.BlueCurtain;
        }

        async void OnStartBurstAcquisitionCommand()
        {
            // Resets the shared status to Idle before the control view binds to it, so progress
            // from a previous burst is not shown; Status must be non-null here.
            Status.Update(BurstStatus.BurstProcessStatus.Idle);
            App.AppModel.SetAppPopupContentAction(new BurstControlPopupContent()
            {
                BindingContext = this
            }, null, false);

            CurtainStyle = BoxViewStyles.LightWhiteCurtain;
            await FireAcquisitionAction?.Invoke(BurstLength);
            // The popup is hidden only after the supplied action's task completes, so it stays
            // open for the whole burst.
            IsVisible = false;
        }

        bool CanFireExecute() => CanFireBurst;
    }
}
