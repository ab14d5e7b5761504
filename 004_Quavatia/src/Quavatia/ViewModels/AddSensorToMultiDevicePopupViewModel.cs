/*
 * Drives a popup that walks the user through joining one or more unassigned devices to a network,
 * one device at a time. The first prompt's Yes runs LoopThroughUnassignedDevicesCommand. That
 * command picks a candidate, cycling through them when there are several, and starts it up within
 * a 30-second limit. It then either confirms the candidate at once or shows a Select/Loop dialog.
 * AddToNetworkCommand joins the candidate to the network key at the slot chosen in
 * SelectedNewPosition, records it in AssignedDevices, and removes the used device and slot so the
 * next round can start. Closing the popup cancels a pending start-up and shuts down any candidate
 * that is still running.
 */
using DalroVex.Bluetooth;

using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Resx;
using Quavatia.Util;
using SkiaSharp;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Quavatia.ViewModels
{
    public class AddSensorToMultiDevicePopupViewModel : PopupViewModelBase
    {

        /// <summary>
        /// Private copy of the devices passed in. A joined device is removed from it while more
        /// than one remains, so its count drives both the cycling and the single-device shortcut.
        /// </summary>
        IList<IMultiDeviceViewModel> AppealingUnassignedDevices;
        /// <summary>
        /// Devices that joined the network while this popup was open, in join order; this class
        /// only appends to it.
        /// </summary>
        public IList<IMultiDeviceViewModel> AssignedDevices;
        
        public Command LoopThroughUnassignedDevicesCommand { get; }
       
        /// <summary>
        /// Device currently started up and offered to the user. It is null between rounds, after a
        /// failure and after closing.
        /// </summary>
        IMultiDeviceViewModel _UnassignedDeviceCandidate = null;


        
        public Command ConfirmDeviceCandidateCommand { get; }
        
        public Command AddToNetworkCommand { get; }
        public Command CancelCommand { get; }

        DialogPopupViewModel _DialogViewModel;

        /// <summary>
        /// Created anew on every loop run with a 30-second timeout, and kept so OnCurtainTouched
        /// can stop the start-up retry loop early.
        /// </summary>
        CancellationTokenSource CancelPendingTasks;

        public IMultiDeviceViewModel UnassignedDeviceCandidate
        {
            get => _UnassignedDeviceCandidate;
            set
            {
                // Both the loop command's can-execute and ShowAddButton read the candidate, so
                // each change refreshes them.
                if (value != _UnassignedDeviceCandidate)
                {
                    _UnassignedDeviceCandidate = value;
                    LoopThroughUnassignedDevicesCommand?.ChangeCanExecute();
                    OnPropertyChanged(nameof(ShowAddButton));
                    OnPropertyChanged(nameof(UnassignedDeviceCandidate));
                }
            }
        }

        public bool AreDiscoveredUnassignedDevices => AppealingUnassignedDevices.Count() > 0;
        /// <summary>
        /// True only when devices are waiting, no choice is in progress and no candidate is active,
        /// which is the state between rounds.
        /// </summary>
        public bool ShowAddButton => AreDiscoveredUnassignedDevices && IsUserSelectingDevice == false && UnassignedDeviceCandidate == null;

        public DialogPopupViewModel DialogViewModel
        {
            get => _DialogViewModel;
            set
            {
                if (value != _DialogViewModel)
                {
                    _DialogViewModel = value;
                    OnPropertyChanged(nameof(DialogViewModel));
                }
            }
        }
        /// <summary>
        /// Picker of free slot names. Its Value is the position passed to JoinNetworkAs, and an
        /// empty Value disables AddToNetworkCommand.
        /// </summary>
        public PickerSetting<string> SelectedNewPosition { get; set; } = new PickerSetting<string>(null)
        {
            Hint = AppResources.NewPositionPickerHint,
            Options = new ObservableCollection<string>(),
            IsEnabled = true,
            TipGetter = (string d) => null,
            VisibilityCondition = (SettingViewModelBase<string> setting) => true,
            EnableCondition = (SettingViewModelBase<string> setting) => true
        };

        public DialogPopupViewModel SelectPositionDialogViewModel { get; }
        DialogPopupViewModel AddSensorPromptDialog { get; }

        DialogPopupViewModel LoopThroughSensorsDialog { get; }

        bool _IsUserSelectingDevice;
        public bool IsUserSelectingDevice
        {
            get => _IsUserSelectingDevice;
            set
            {
                if (value != _IsUserSelectingDevice)
                {
                    _IsUserSelectingDevice = value;
                    LoopThroughUnassignedDevicesCommand?.ChangeCanExecute();
                    OnPropertyChanged(nameof(ShowAddButton));
                    OnPropertyChanged(nameof(IsUserSelectingDevice));
                }
            }
        }

        bool _IsBusy = false;
        public bool IsBusy
        {
            get => _IsBusy;
            set
            {
                if (value != _IsBusy)
                {
                    _IsBusy = value;
                    // Both device commands refuse to run while busy, so they are re-queried on
                    // every change.
                    LoopThroughUnassignedDevicesCommand?.ChangeCanExecute();
                    ConfirmDeviceCandidateCommand?.ChangeCanExecute();
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        string _IsBusyStatus;
        public string IsBusyStatus
        {
            get => _IsBusyStatus;
            set
            {
                if (value != _IsBusyStatus)
                {
                    _IsBusyStatus = value;
                    OnPropertyChanged(nameof(IsBusyStatus));
                }
            }
        }
        public AddSensorToMultiDevicePopupViewModel(string networkKey, IEnumerable<IMultiDeviceViewModel> appealingUnassignedDevices, IEnumerable<string> availableSlots) : base()
        {
            // Copies both inputs, so removing devices and slots after each join leaves the
            // caller's sequences untouched.
            AppealingUnassignedDevices = new List<IMultiDeviceViewModel>(appealingUnassignedDevices);
            SelectedNewPosition.Options = new ObservableCollection<string>(availableSlots);
            AssignedDevices = new List<IMultiDeviceViewModel>();

            // Yes joins the candidate at the chosen slot; Cancel closes the whole popup.
            SelectPositionDialogViewModel = new DialogPopupViewModel
            {
                TitleText = AppResources.SelectPositionTitle,
                MessageText = AppResources.SelectPositionMessage,
                YesText = AppResources.AddSensor,
                CancelText = AppResources.Cancel,
                YesCommand = new Command(() => { AddToNetworkCommand?.Execute(null); }),
                CancelCommand = new Command(() => { CancelCommand?.Execute(null); }),
            };

            // First prompt, and also the fallback after every round. Its message is rewritten for
            // failures and for continuing, and its Yes starts or restarts the device loop.
            AddSensorPromptDialog = new DialogPopupViewModel
            {
                IsHeaderVisible = false,
                MessageText = AppResources.VirginDevicesFoundAlarm + ". " + AppResources.AddToNetworkPrompt,
                YesText = AppResources.Yes,
                CancelText = AppResources.No,
                YesCommand = new Command(() => { LoopThroughUnassignedDevicesCommand?.Execute(null); }),
                CancelCommand = new Command(() => { CancelCommand?.Execute(null); }),
            };

            // Shown while several devices are available: Select keeps the running candidate, and
            // Loop shuts it down and starts the next one.
            LoopThroughSensorsDialog = new DialogPopupViewModel
            {
                IsHeaderVisible = false,
                MessageText = AppResources.LoopThroughVirginDevices,
                YesText = AppResources.Select,
                CancelText = AppResources.Loop,
                YesCommand = new Command(() => { ConfirmDeviceCandidateCommand?.Execute(null); }),
                CancelCommand = new Command(() => { LoopThroughUnassignedDevicesCommand?.Execute(null); }),
            };

            DialogViewModel = AddSensorPromptDialog;

            // Can run only when idle and when either a choice is in progress or no candidate
            // exists, so it cannot restart a device the user already confirmed.
            LoopThroughUnassignedDevicesCommand = new Command(async () =>
            {
                CancelPendingTasks = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                CancellationToken cancellationToken = CancelPendingTasks.Token;

                // With several devices the user enters selection mode. An existing candidate is
                // shut down and the next one in list order is taken, wrapping around: with 3
                // devices and the candidate at index 2, nextIndex is 3 and 3 % 3 selects index 0.
                if (AppealingUnassignedDevices.Count() > 1)
                {
                    IsUserSelectingDevice = true;
                    if (UnassignedDeviceCandidate != null)
                    {
                        await UnassignedDeviceCandidate.StandaloneDevice.ShutDownAsync();
                        int nextIndex = AppealingUnassignedDevices.ToList().IndexOf(UnassignedDeviceCandidate) + 1;
                        UnassignedDeviceCandidate = AppealingUnassignedDevices.ElementAt(nextIndex % AppealingUnassignedDevices.Count());
                    }
                }

                // On a first run, after a failure, or with a single device, the first device in
                // the list is used.
                if (UnassignedDeviceCandidate == null)
                    UnassignedDeviceCandidate = AppealingUnassignedDevices.First();
                IsBusy = true;
                IsBusyStatus = AppResources.VirginDeviceConnect;
                DialogViewModel = AddSensorPromptDialog;

                // Retries StartUpAsync back to back until it returns true or the token is
                // cancelled, either by the 30-second timeout or by OnCurtainTouched.
                while ((cancellationToken.IsCancellationRequested == false) && (await UnassignedDeviceCandidate.StandaloneDevice.StartUpAsync() == false))
                {
                }

                IsBusy = false;
                // On cancellation the prompt becomes a retry question and the state is reset, so
                // the prompt's Yes can run the command again.
                if (cancellationToken.IsCancellationRequested)
                {
                    AddSensorPromptDialog.MessageText = AppResources.VirginConnectionFailedHint + ". " + AppResources.TryAgainQuestion;
                    UnassignedDeviceCandidate = null;
                    IsUserSelectingDevice = false;
                    return;
                }

                // A lone device needs no choice, so it is confirmed at once; otherwise the user
                // chooses between Select and Loop.
                if (AppealingUnassignedDevices.Count() == 1)
                    ConfirmDeviceCandidateCommand?.Execute(null);
                else
                    DialogViewModel = LoopThroughSensorsDialog;
            }, () => !IsBusy && (IsUserSelectingDevice == true || UnassignedDeviceCandidate == null));

            // Confirming only leaves selection mode; the candidate stays started for
            // AddToNetworkCommand.
            ConfirmDeviceCandidateCommand = new Command(() =>
            {
                IsUserSelectingDevice = false;
            }, () => !IsBusy);

            // Enabled only while a slot is chosen; SelectedNewPosition.OnValueUpdated keeps that
            // state current.
            AddToNetworkCommand = new Command(async () =>
            {
                DialogViewModel = AddSensorPromptDialog;
                IsBusy = true;
                IsBusyStatus = AppResources.AddingVirginDevice;
                using (CancellationTokenSource cancelTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    CancellationToken token = cancelTokenSource.Token;

                    // Retries the join every 100 ms for at most 5 seconds, then shuts the
                    // candidate down whatever the outcome.
                    while ((token.IsCancellationRequested == false) && (await UnassignedDeviceCandidate.JoinNetworkAs(networkKey, SelectedNewPosition.Value) == false))
                        await Task.Delay(100);

                    await UnassignedDeviceCandidate.StandaloneDevice.ShutDownAsync();

                    if (token.IsCancellationRequested)
                    {
                        // On failure the candidate is dropped and the prompt asks to retry, so its
                        // Yes restarts the loop from the first device.
                        AddSensorPromptDialog.MessageText = AppResources.SomethingWentWrongAlarm + ". " + AppResources.TryAgainQuestion;
                        UnassignedDeviceCandidate = null;
                    }
                    else
                    {
                        var recentlyAssignedDevice = UnassignedDeviceCandidate;
                        AssignedDevices.Add(recentlyAssignedDevice);

                        UnassignedDeviceCandidate = null;

                        // With more devices left, the joined device and its slot are removed and
                        // the next free slot is preselected: with slots A and B and A used, B
                        // becomes the value. If no slot remains, Value becomes null and the add
                        // command is disabled. With one device left, the popup closes instead.
                        if (AppealingUnassignedDevices?.Count > 1)
                        {
                            AddSensorPromptDialog.MessageText = AppResources.ContinueAddingDevices;
                            AppealingUnassignedDevices.Remove(recentlyAssignedDevice);

                            SelectedNewPosition.Options.Remove(SelectedNewPosition.Value);
                            SelectedNewPosition.Value = SelectedNewPosition.Options.FirstOrDefault();
                        }
                        else
                            await OnCurtainTouched();
                    }
                }
                IsBusy = false;
            }, () => !string.IsNullOrEmpty(SelectedNewPosition.Value));

            CancelCommand = new Command(async () =>
            {
                await OnCurtainTouched();
            });

            // Re-queries AddToNetworkCommand whenever the chosen slot changes, since its
            // can-execute reads that value.
            SelectedNewPosition.OnValueUpdated = delegate (string newValue)
            {
                AddToNetworkCommand?.ChangeCanExecute();
            };
        }
        /// <summary>
        /// Runs the base close first, then cancels any start-up in progress and clears the
        /// selection state. A candidate that is still active is shut down and released.
        /// </summary>
        protected override async Task OnCurtainTouched()
        {
            await base.OnCurtainTouched();
            CancelPendingTasks?.Cancel();

            IsBusy = false;
            IsUserSelectingDevice = false;

            if (UnassignedDeviceCandidate != null)
            {
                await UnassignedDeviceCandidate.StandaloneDevice.ShutDownAsync();
                UnassignedDeviceCandidate = null;
            }
        }
    }
}
