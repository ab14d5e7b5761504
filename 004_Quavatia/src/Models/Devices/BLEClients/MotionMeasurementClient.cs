/*
 * Receives three-axis measurement values from a BLE service and writes them into measurement
 * models supplied by the caller. InitClient resolves the characteristics and takes snapshots of
 * the X, Y and Z model lists through the Get*Measurements delegates. It then subscribes one
 * notification handler per axis. StartNotifications may first seed the axis characteristics with
 * NaN floats before it enables notifications. Each axis notification is a run of 4-byte floats
 * that ReadValue decodes in list order, after which HandledMeasurements is raised, and StopClient
 * removes the subscriptions that InitClient added.
 */
using DalroVex.Bluetooth;
using Quavatia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quavatia.Models.Devices.BLEClients
{
    class MotionMeasurementClient : BLEClientBase
    {
        public override Guid ServiceUuid { get; set; } = Guid.Parse("a3ef1400-8744-11eb-8dcd-0242ac130003");
        public Guid XValueCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid YValueCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid ZValueCharacteristicUuid => GetGuidFromServiceByIndex(4);
        public Guid TimestampCharacteristicUuid => GetGuidFromServiceByIndex(5);
        public Guid ResolutionCharacteristicUuid => GetGuidFromServiceByIndex(6);
        public Guid CalibrationCharacteristicUuid => GetGuidFromServiceByIndex(7);
        public Guid BytesPerMeasurementCharacteristicUuid => GetGuidFromServiceByIndex(8);
        public Guid ResetCharacteristicUuid => GetGuidFromServiceByIndex(9);

        /// <summary>
        /// NaN marks a value the device has not reported yet; it is written both into model Ticks
        /// and to the device as the seed pattern.
        /// </summary>
        public static readonly float UninitializedMeasurementValue = float.NaN;

        protected AbstractBTCharacteristic XValueCharacteristic;
        protected AbstractBTCharacteristic YValueCharacteristic;
        protected AbstractBTCharacteristic ZValueCharacteristic;
        protected AbstractBTCharacteristic TimestampCharacteristic;
        protected AbstractBTCharacteristic ResolutionCharacteristic;
        protected AbstractBTCharacteristic CalibrationCharacteristic;
        protected AbstractBTCharacteristic BytesPerMeasurementCharacteristic;
        protected AbstractBTCharacteristic ResetCharacteristic;

        /// <summary>
        /// Snapshots taken by ReadMeasurementsList; a null list makes that axis's notification
        /// handler return at once.
        /// </summary>
        private IEnumerable<MeasurementModel> XMeasurements { get; set; }
        private IEnumerable<MeasurementModel> YMeasurements { get; set; }
        private IEnumerable<MeasurementModel> ZMeasurements { get; set; }

        public Func<IEnumerable<MeasurementModel>> GetXMeasurements { get; set; }
        public Func<IEnumerable<MeasurementModel>> GetYMeasurements { get; set; }
        public Func<IEnumerable<MeasurementModel>> GetZMeasurements { get; set; }
        /// <summary>
        /// Invokes each delegate once and keeps the result, so later changes to what the delegates
        /// return are not seen until this runs again. A list whose entries are all null, or an
        /// empty list (All is true on empty), becomes null, so HandleMeasurements can rely on a
        /// non-null list having a non-null entry for the event type.
        /// </summary>
        public void ReadMeasurementsList()
        {
            XMeasurements = GetXMeasurements?.Invoke();
            YMeasurements = GetYMeasurements?.Invoke();
            ZMeasurements = GetZMeasurements?.Invoke();

            if (XMeasurements != null && XMeasurements.All(meas => meas == null))
            {
                XMeasurements = null;
            }
            if (YMeasurements != null && YMeasurements.All(meas => meas == null))
            {
                YMeasurements = null;
            }
            if (ZMeasurements != null && ZMeasurements.All(meas => meas == null))
            {
                ZMeasurements = null;
            }
        }

        public override async Task<bool> InitClient()
        {
            // All characteristics are looked up before the required-ones check; a null Device
            // leaves every field null.
            XValueCharacteristic = Device?.GetCharacteristic(ServiceUuid, XValueCharacteristicUuid);
            YValueCharacteristic = Device?.GetCharacteristic(ServiceUuid, YValueCharacteristicUuid);
            ZValueCharacteristic = Device?.GetCharacteristic(ServiceUuid, ZValueCharacteristicUuid);
            TimestampCharacteristic = Device?.GetCharacteristic(ServiceUuid, TimestampCharacteristicUuid);
            ResolutionCharacteristic = Device?.GetCharacteristic(ServiceUuid, ResolutionCharacteristicUuid);
            CalibrationCharacteristic = Device?.GetCharacteristic(ServiceUuid, CalibrationCharacteristicUuid);
            BytesPerMeasurementCharacteristic = Device?.GetCharacteristic(ServiceUuid, BytesPerMeasurementCharacteristicUuid);
            ResetCharacteristic = Device?.GetCharacteristic(ServiceUuid, ResetCharacteristicUuid);

            // Runs before the early return, so the snapshots are refreshed even when the client
            // cannot start.
            ReadMeasurementsList();


            // Only the three axis characteristics are required and the others may stay null. On
            // failure, no handlers are attached and base.InitClient is not called.
            if (XValueCharacteristic == null || YValueCharacteristic == null || ZValueCharacteristic == null)
            {
                return false;
            }

            XValueCharacteristic.Notification += HandleXMeasurements;
            YValueCharacteristic.Notification += HandleYMeasurements;
            ZValueCharacteristic.Notification += HandleZMeasurements;

            return await base.InitClient();
        }

        /// <summary>
        /// The null checks are needed because InitClient may have returned before it resolved or
        /// subscribed the axis characteristics.
        /// </summary>
        public override async Task StopClient()
        {
            if(XValueCharacteristic != null)
                XValueCharacteristic.Notification -= HandleXMeasurements;
            if (YValueCharacteristic != null)
                YValueCharacteristic.Notification -= HandleYMeasurements;
            if (ZValueCharacteristic != null)
                ZValueCharacteristic.Notification -= HandleZMeasurements;

            await base.StopClient();
        }

        public override async Task<bool> StartNotifications()
        {
            // Seeding happens only when all three axis lists exist. Every non-null model gets NaN
            // Ticks. Each axis characteristic receives one NaN float per X list entry, nulls
            // included, so three X entries give 12 bytes, and the same X-sized buffer goes to Y
            // and Z.
            if(XMeasurements != null && YMeasurements != null && ZMeasurements != null)
            {
                foreach(var measurement in XMeasurements.Concat(YMeasurements).Concat(ZMeasurements).Where(meas => meas != null))
                {
                    measurement.Ticks = UninitializedMeasurementValue;
                }
                List<byte> knownValueArray = new List<byte>();
                for (int i = 0; i < XMeasurements.Count(); ++i)
                {
                    knownValueArray.AddRange(BitConverter.GetBytes(UninitializedMeasurementValue));
                }
                await XValueCharacteristic.WriteValueAsync(knownValueArray.ToArray());
                await YValueCharacteristic.WriteValueAsync(knownValueArray.ToArray());
                await ZValueCharacteristic.WriteValueAsync(knownValueArray.ToArray());
            }
            // Each start is awaited in its own statement, so all four run even if an earlier one
            // fails; the result is true only when all four succeed.
            bool startOK = await base.StartNotifications();

            bool xOK = await XValueCharacteristic.StartNotification();
            bool yOK = await YValueCharacteristic.StartNotification();
            bool zOK = await ZValueCharacteristic.StartNotification();

            return startOK & xOK & yOK & zOK;
        }

        public override async Task StopNotifications()
        {
            // The base stops first, then each axis in X, Y, Z order.
            await base.StopNotifications();

            await XValueCharacteristic.StopNotification();
            await YValueCharacteristic.StopNotification();
            await ZValueCharacteristic.StopNotification();
        }
        public event EventHandler<MeasurementArgs> HandledMeasurements;
        private void HandleXMeasurements(object sender, BTNotification notification) => HandleMeasurements(XMeasurements, notification.Bytes);
        private void HandleYMeasurements(object sender, BTNotification notification) => HandleMeasurements(YMeasurements, notification.Bytes);
        private void HandleZMeasurements(object sender, BTNotification notification) => HandleMeasurements(ZMeasurements, notification.Bytes);
        
        /// <summary>
        /// Decodes one notification for one axis. Floats are read in list order, and a short
        /// payload ends the loop at the first incomplete float, leaving later models with their
        /// previous Ticks. For example, a 10-byte payload for three models fills the first two and
        /// stops on the third, which has only 2 bytes left.
        /// </summary>
        private void HandleMeasurements(IEnumerable<MeasurementModel> measurements, byte[] bytes)
        {
            if (measurements == null)
            {
                return;
            }

            var reader = BTNotification.GetReader(bytes);
            
            foreach (var measurement in measurements)
            {
                try
                {
                    ReadValue(measurement, reader);
                }
                catch (System.IO.EndOfStreamException)
                {
                    break;
                }
            }

            // Reports the type of the first non-null model, which ReadMeasurementsList guarantees
            // a non-null list contains.
            HandledMeasurements?.Invoke(this, new MeasurementArgs(measurements.FirstOrDefault(meas => meas != null).Type));
        }

        /// <summary>
        /// The float is read before the null check, so a null slot still consumes its 4 bytes and
        /// later values stay aligned. Ticks comes from NumFormatter.RoundToMultiplesOf applied to
        /// the value and the model's Resolution.
        /// </summary>
        public virtual void ReadValue(MeasurementModel measurement, System.IO.BinaryReader reader)
        {
            double value = reader.ReadSingle();
            if (measurement != null)
                measurement.Ticks = NumFormatter.RoundToMultiplesOf(value, measurement.Resolution);
        }

        /// <summary>
        /// Sends 5 bytes: the index as one byte, then the float in BitConverter byte order. For
        /// example, index 2 and 1.0f give 02 00 00 80 3F on a little-endian platform. An index
        /// outside 0 to 255 makes Convert.ToByte throw OverflowException, and without a calibration
        /// characteristic the result is false.
        /// </summary>
        public async Task<bool> Calibrate(int index, float value)
        {
            bool calOK = false;

            if (CalibrationCharacteristic != null)
            {
                var valueByte = BitConverter.GetBytes(value);
                var calibrationMessage = new byte[] { Convert.ToByte(index) }.Concat(valueByte).ToArray();

                calOK = await CalibrationCharacteristic?.WriteValueAsync(calibrationMessage);
            }

            return calOK;
        }
    }
}
