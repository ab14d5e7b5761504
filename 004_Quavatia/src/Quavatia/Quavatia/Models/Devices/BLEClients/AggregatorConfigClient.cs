/*
 * Drives an aggregator over one BLE service. InitClient looks up five characteristics and must run
 * first, since every other member uses what it stores. Control writes start or stop scanning and
 * sync, and a network ID is written as ASCII. Status bytes, from notifications or direct reads,
 * update each sensor in the list from GetSensors. SynchronizeSensors chains a sync start, a status
 * wait and a combined check.
 */
using DalroVex;
using DalroVex.Bluetooth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quavatia.Models.Devices.BLEClients
{
    public class AggregatorConfigClient : BLEClientBase
    {
        //defined to be the same for all system configuration, accept additional descriptors and manage sensors
        public static readonly byte[] 
            START_SCANNING = new byte[] { 0, 1 },
            STOP_SCANNING = new byte[] { 0, 0 },
            INIT_SYNC = new byte[] { 1, 1 },
            STOP_SYNC = new byte[] { 1, 0 };
        public override Guid ServiceUuid { get; set; } = Guid.Parse("58ba1400-3bb4-4755-9109-c972d4712624");
        /// <summary>
        /// Each characteristic UUID comes from GetGuidFromServiceByIndex, using indexes 1 to 5.
        /// </summary>
        public Guid ControlCharacteristicUuid => GetGuidFromServiceByIndex(1);
        public Guid NamesCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid ModelIDsCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid NetworkIDsCharacteristicUuid => GetGuidFromServiceByIndex(4);
        public Guid StatusCharacteristicUuid => GetGuidFromServiceByIndex(5);
        /// <summary>
        /// Supplies the sensor list, which ReadSensorsList copies into Sensors.
        /// </summary>
        public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; }

        public void ReadSensorsList()
        {
            // With no GetSensors set, Sensors keeps its previous value.
            if (GetSensors != null)
                Sensors = GetSensors?.Invoke();
            // A list holding only nulls becomes null, and so does an empty list because All is
            // true on empty; a null list turns status processing off.
            if (Sensors != null && Sensors.All(s => s == null))
                Sensors = null;
        }

        protected AbstractBTCharacteristic
            ControlCharacteristic,
            NamesCharacteristic,
            ModelIDsCharacteristic,
            NetworkIDsCharacteristic,
            StatusCharacteristic;
        /// <summary>
        /// Status bytes map to these sensors by position, and null means status handling is off.
        /// </summary>
        private IEnumerable<SensorModelBase> Sensors;

        public override async Task<bool> InitClient()
        {
            // With no Device, every characteristic stays null.
            ControlCharacteristic = Device?.GetCharacteristic(ServiceUuid, ControlCharacteristicUuid);
            NamesCharacteristic = Device?.GetCharacteristic(ServiceUuid, NamesCharacteristicUuid);
            ModelIDsCharacteristic = Device?.GetCharacteristic(ServiceUuid, ModelIDsCharacteristicUuid);
            NetworkIDsCharacteristic = Device?.GetCharacteristic(ServiceUuid, NetworkIDsCharacteristicUuid);
            StatusCharacteristic = Device?.GetCharacteristic(ServiceUuid, StatusCharacteristicUuid);

            ReadSensorsList();

            //redefining sensors base on new descriptors
            if (Sensors == null) return await base.InitClient(); //Sensors is in fact not ready, so fall back to base method

            bool startOK = false;

            // Status handling needs the status characteristic, so without it the method fails
            // before the base start runs.
            if (StatusCharacteristic == null) return false;
            // The handler is attached before the base start, and StopClient detaches it.
            StatusCharacteristic.Notification += HandleSensorStatus;
            startOK = await base.InitClient();
            if (startOK)
            {
                // A first direct read sets sensor statuses without waiting for a notification.
                var readTask = StatusCharacteristic?.ReadValueAsync();
                ProcStatus(await readTask);
            }
            return startOK;
        }

        public override async Task StopClient()
        {
            // The characteristic can be null here when InitClient returned early.
            if (StatusCharacteristic != null)
                StatusCharacteristic.Notification -= HandleSensorStatus;
            await base.StopClient();
        }

        public override async Task<bool> StartNotifications()
        {
            bool startOK = await base.StartNotifications();
            // Both starts run even if the base start fails, and a missing status characteristic
            // makes the result false.
            bool statusOK = StatusCharacteristic != null && await StatusCharacteristic.StartNotification();
            return startOK && statusOK;
        }

        public override async Task StopNotifications()
        {
            await base.StopNotifications();
            if (StatusCharacteristic != null) await StatusCharacteristic.StopNotification();
        }

        public event EventHandler HandledStatus;
        public event EventHandler SensorDisconnected;

        private void HandleSensorStatus(object sender, BTNotification notification)
        {
            ProcStatus(notification.Bytes);
        }

        /// <summary>
        /// Reads one status byte per sensor, in list order. For example, three sensors and bytes
        /// {1, 0} make the first Connected and the second Disconnected, and leave the third
        /// unchanged because the short payload ends the loop. HandledStatus is then raised, but an
        /// unknown byte's ArgumentException propagates and skips it.
        /// </summary>
        private void ProcStatus(byte[] bytes)
        {
            // No event is raised when there is no sensor list.
            if (Sensors == null) return;
            var reader = BTNotification.GetReader(bytes);
            foreach (var s in Sensors) try
                { ReadStatus(s, reader); }
                catch(EndOfStreamException)
                { break; }
            HandledStatus?.Invoke(this, EventArgs.Empty);
        }

        private void ReadStatus(SensorModelBase sensor, BinaryReader reader)
        {
            // The previous status lets SensorDisconnected fire only on a change into Disconnected,
            // not on repeats.
            var prevStatus = sensor.Status;
            var status = reader.ReadByte();
            switch (status)
            {
                case 0: //disconnected state dont have to be saved
                    sensor.Status = SensorStatus.Disconnected;
                    if (prevStatus != SensorStatus.Disconnected)
                        SensorDisconnected?.Invoke(this, EventArgs.Empty);
                    break;
                case 1: //connected state dont have to be saved
                    sensor.Status = SensorStatus.Connected;
                    break;
                case 2: //sensor in this state have to be saved and checked on next sync
                    sensor.Status = SensorStatus.Synchronized;
                    break;
                default:
                    throw new ArgumentException("Unknown sensor status");
            }
        }

        public bool IsScanning { get; set; }

        public async Task<bool> StartScanning()
        {
            bool controlOK = false;
            if (ControlCharacteristic != null)
            {
                controlOK = await ControlCharacteristic?.WriteValueAsync(START_SCANNING);
                // IsScanning changes only after a successful write.
                if (controlOK)
                    IsScanning = true;
            }
            return controlOK;
        }

        public async Task<bool> StopScanning()
        {
            bool controlOK = false;
            if (ControlCharacteristic != null)
            {
                controlOK = await ControlCharacteristic?.WriteValueAsync(STOP_SCANNING);
                if (controlOK)
                    IsScanning = false;
            }
            return controlOK;
        }

        public async Task<bool> WriteNetworkID(string networkID)
        {
            // ASCII encoding turns each non-ASCII character into '?'.
            if (NetworkIDsCharacteristic != null)
                return await NetworkIDsCharacteristic?.WriteValueAsync(Encoding.ASCII.GetBytes(networkID));
            else
                return false;
        }

        /// <summary>
        /// True when exactly one sensor is Connected, or when every sensor is Disconnected,
        /// Disabled or Synchronized. For example, {Connected, Synchronized} gives true, {Connected,
        /// Connected} gives false, and an empty list gives true. Sensors must not be null.
        /// </summary>
        public bool AreSensorsSynchronized => Sensors.Where(sensor => sensor.Status.Equals(SensorStatus.Connected)).Count() == 1 || //located one
            Sensors.All(sensor => 
            sensor.Status.Equals(SensorStatus.Disconnected) || sensor.Status.Equals(SensorStatus.Disabled) || //or not sensor in the project
            sensor.Status.Equals(SensorStatus.Synchronized)); //or synchronized

        public async Task InitSensorsSync()
        {
            await ControlCharacteristic?.WriteValueAsync(INIT_SYNC);
        }

        public async Task StopSensorsSync()
        {
            await ControlCharacteristic?.WriteValueAsync(STOP_SYNC);
        }

        public async Task<bool> SynchronizeSensors()
        {
            var tcs = new TCS<bool>("StatusReceivded", false, 2000);
            EventHandler exitTCS = (sender, args) => tcs.TrySetResult(true);
            // Subscribing before the sync write catches a status notification that arrives right
            // after it.
            HandledStatus += exitTCS;
            await InitSensorsSync();
            bool receivedStatusUpdate = await tcs.Task;
            HandledStatus -= exitTCS;
            if (!receivedStatusUpdate) //if timeout occured sensors statuses are read manually
            {
                // readTask is null when there is no status characteristic, and then the method
                // returns false.
                var readTask = StatusCharacteristic?.ReadValueAsync();
                if (readTask == null) return false;
                ProcStatus(await readTask);
            }
            // The null check comes first because AreSensorsSynchronized cannot run on a null list.
            return Sensors != null && AreSensorsSynchronized;
        }
    }
}
