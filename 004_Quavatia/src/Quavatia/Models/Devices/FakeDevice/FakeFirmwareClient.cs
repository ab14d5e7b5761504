/*
 * Fakes a firmware client. The version check compares the view model's FirmwareVersion with the
 * fixed "2.2.0". RunDFU simulates an update by stepping UpdateProgress to 100, then writes "2.2.0"
 * back and marks the firmware as up to date. ConfigViewModel must be set before either call.
 */
using System;
using System.Threading.Tasks;
using Quavatia.Util;
using Quavatia.ViewModels;

namespace Quavatia.Models.Devices.FakeDevice
{
    class FakeFirmwareClient : IFirmwareClient
    {
        public bool IsLoadingFirmware { get; set; }
        public DFUFirmware Firmware { get; set; } = null;
        public QEBoosterConfigViewModel ConfigViewModel { get; set; }
        public ProgressTracker UpdateProgress { get; set; } = new ProgressTracker();
        public Task FetchFirmwareAndCheckVersionAsync(string firmwareURL)
        {
            // This method only ever clears IsFirmwareUptoDate. Setting it to true is left to
            // RunDFU or to the caller.
            if (ConfigViewModel.FirmwareVersion != "2.2.0")
                ConfigViewModel.IsFirmwareUptoDate = false;
            return Task.CompletedTask;
        }
        public async Task<bool> RunDFU(string firmwarePath)
        {
            // The loop adds one percent every 100 ms, so starting from 0 the fake transfer lasts
            // about 10 s before the completed and standby states follow.
            while (UpdateProgress.Percentage != 100)
            {
                await Task.Delay(100);
                UpdateProgress.Update(ProgressTracker.ProgressStatus.Running
                    , $"{DFUConstants.DFUMessages[DFUConstants.DFUStatus.TransferingFiles]} 1/1"
                    , UpdateProgress.Percentage + 1);
            }
            UpdateProgress.Update(ProgressTracker.ProgressStatus.Completed, DFUConstants.DFUMessages[DFUConstants.DFUStatus.FWUptoDate]);
            await Task.Delay(1000);
            UpdateProgress.Update(ProgressTracker.ProgressStatus.Standby, DFUConstants.DFUMessages[DFUConstants.DFUStatus.UpdateCompleted]);
            ConfigViewModel.FirmwareVersion = "2.2.0";
            ConfigViewModel.IsFirmwareUptoDate = true;
            return true;
        }
    }
}
