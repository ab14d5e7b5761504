/*
 * Shows a timed sequence of messages in a popup around an optional mounting check action, and
 * hides the popup at the end.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Resx;
using static Xamarin.Essentials.Permissions;
using System;
using Quavatia.Devices;

#nullable enable
namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    class MountingCheckPopupViewModel : PopupViewModelBase
    {
        bool _IsCheckingMounting;

        string _Message = "";

        public MountingCheckPopupViewModel() : base()
        {
            CancelOnCurtainTouch = false;
            CurtainStyle = Styles.BoxViewStyles.BlueCurtain;
        }

        public Func<Task>? MountingCheckAction { get; set; }

        /// <summary>
        /// The action starts first and runs while the first message shows for 4 s. The second
        /// message stays until the action completes. Then come the finished message for 4 s and the
        /// alarm message for 6 s before the popup hides. With no action set, the sequence takes
        /// about 14 s.
        /// </summary>
        public async Task FireMountingCheck()
        {
            Message = AppResources.CheckingMounting;

            // A missing action becomes a completed task, so the message sequence still runs.
            var checkTask = MountingCheckAction?.Invoke() ?? Task.CompletedTask;

            await Task.Delay(4000);

            Message = AppResources.WaitFewSeconds;

            await checkTask;

            Message = AppResources.MountingFinished;

            await Task.Delay(4000);

            Message = AppResources.MisalignedTiebarsAlarm;

            await Task.Delay(6000);

            IsVisible = false;
        }

        public string Message
        {
            get => _Message;
            set
            {
                if (value != _Message)
                {
                    _Message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// This class raises change notices for this flag but never sets it.
        /// </summary>
        public bool IsCheckingMounting
        {
            get => _IsCheckingMounting;
            set
            {
                if (value != _IsCheckingMounting)
                {
                    _IsCheckingMounting = value;
                    OnPropertyChanged(nameof(IsCheckingMounting));
                }
            }
        }
    }
}
