/*
 * Registers one IPC action for a connected QE2008-W set. On each call Execute checks the device
 * connection and answers Conflict with an error description if the set is not connected. Otherwise
 * it refreshes the given ClampingViewModel, awaits a strain update, and answers OK with that view
 * model's values serialized to JSON. The action updates the view model it was given, so anything
 * else holding it sees the refreshed values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalroVex;
using Newtonsoft.Json;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.ViewModels.SystemSpecific.QE;

namespace Quavatia.IPC
{
    /// <summary>The IPC state while a QE2008-W set is connected: its actions answer with the live clamping measurements.</summary>
    public class QE2008WAppState : IAppState
    {
        public QE2008WAppState(IDeviceClient client, ClampingViewModel clampingModel)
        {
            Actions.Add(new IPCAction()
            {
                Name = "GetClampingMeasurements",
                Description = "This command returns the live clamping measurements of the connected QE2008-W set: every sensor and " +
                                "tie bar, the average or total, the deviation and, when it is out of tolerance, the worst tie bar.",
                ReturnFormat = "ClampingMeasurementsStatus (JSON)",
                IntroductionVersion = "1.0",
                Execute = async (input) =>
                {
                    // Checked on every call rather than at construction, since the connection
                    // status can change while this state is in use.
                    if (client.Connection.Status != ConnectionStatus.Connected)
                    {
                        var errorResult = new IPCMessage(IPCStatus.Conflict);
                        errorResult.Message.Add("Error Description", "The QE2008-W set is not connected.");
                        return errorResult;
                    }

                    // The clamping screen may not be shown: bring its values up to the latest measurements.
                    clampingModel.RefreshStatus();
                    // Awaited so the status is built from the finished strain update.
                    await clampingModel.Update(MeasurementType.Strain);

                    var resultMessage = new IPCMessage(IPCStatus.OK);
                    // The status is serialized here to a JSON string and stored as a single
                    // message entry.
                    resultMessage.Message.Add("ClampingMeasurementsStatus", JsonConvert.SerializeObject(new ClampingMeasurementsStatus(clampingModel)));
                    return resultMessage;
                }
            });
        }

        public List<IPCAction> Actions { get; } = new List<IPCAction>();
    }
}
