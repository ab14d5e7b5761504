/*
 * Provides the single-value measurement client that concrete services build on; a subclass sets
 * ServiceUuid and may override ReadValue. InitClient resolves the characteristics at fixed service
 * indices, takes a snapshot of the models through GetMeasurements and subscribes
 * HandleMeasurements to the value characteristic. Each notification is decoded into the models in
 * list order, then reported through HandledMeasurements with a MeasurementArgs carrying a
 * measurement type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalroVex.Bluetooth;

namespace Quavatia.Models.Devices.BLEClients
{
    /// <summary>
    /// Carries the type of the first non-null measurement after a notification has been decoded.
    /// </summary>
    public class MeasurementArgs : EventArgs
    {
        public MeasurementArgs(MeasurementType type)
        {
            Type = type;
        }

        public MeasurementType Type { get; }
    }

    public abstract class MeasurementClientBase : BLEClientBase
    {
        public Guid ValueCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid TimestampCharacteristicUuid => GetGuidFromServiceByIndex(3);
        public Guid ResolutionCharacteristicUuid => GetGuidFromServiceByIndex(4);
        public Guid CalibrationCharacteristicUuid => GetGuidFromServiceByIndex(5);
        public Guid BytesPerMeasurementCharacteristicUuid => GetGuidFromServiceByIndex(6);
        public Guid ResetCharacteristicUuid => GetGuidFromServiceByIndex(7);

        protected AbstractBTCharacteristic ValueCharacteristic;
        protected AbstractBTCharacteristic TimestampCharacteristic;
        protected AbstractBTCharacteristic ResolutionCharacteristic;
        protected AbstractBTCharacteristic CalibrationCharacteristic;
        protected AbstractBTCharacteristic BytesPerMeasurementCharacteristic;
        protected AbstractBTCharacteristic ResetCharacteristic;

        private IEnumerable<MeasurementModel> Measurements { get; set; }
        public Func<IEnumerable<MeasurementModel>> GetMeasurements { get; set; }
        /// <summary>
        /// An all-null or empty list becomes null, so HandleMeasurements can return early and
        /// otherwise always find a non-null model for the event.
        /// </summary>
        public void ReadMeasurementsList()
        {
            Measurements = GetMeasurements?.Invoke();

            if (Measurements != null && Measurements.All(meas => meas == null))
            {
                Measurements = null;
            }
        }

        public override async Task<bool> InitClient()
        {
            ValueCharacteristic = Device?.GetCharacteristic(ServiceUuid, ValueCharacteristicUuid);
            TimestampCharacteristic = Device?.GetCharacteristic(ServiceUuid, TimestampCharacteristicUuid);
            ResolutionCharacteristic = Device?.GetCharacteristic(ServiceUuid, ResolutionCharacteristicUuid);
            CalibrationCharacteristic = Device?.GetCharacteristic(ServiceUuid, CalibrationCharacteristicUuid);
            BytesPerMeasurementCharacteristic = Device?.GetCharacteristic(ServiceUuid, BytesPerMeasurementCharacteristicUuid);
            ResetCharacteristic = Device?.GetCharacteristic(ServiceUuid, ResetCharacteristicUuid);

            ReadMeasurementsList();

            // Without the value characteristic, no handler is attached and base.InitClient is not
            // called.
            if (ValueCharacteristic == null)
            {
                return false;
            }

            ValueCharacteristic.Notification += HandleMeasurements;

            return await base.InitClient();
        }

        public override async Task StopClient()
        {
            if (ValueCharacteristic != null)
            {
                ValueCharacteristic.Notification -= HandleMeasurements;
            }

            await base.StopClient();
        }

        /// <summary>
        /// The base starts first; both results are awaited and both must be true.
        /// </summary>
        public override async Task<bool> StartNotifications()
        {
            bool startOK = await base.StartNotifications();

            bool valueOK =  await ValueCharacteristic.StartNotification();

            return startOK & valueOK;
        }

        public override async Task StopNotifications()
        {
            await base.StopNotifications();

            await ValueCharacteristic.StopNotification();

        }

        public event EventHandler<MeasurementArgs> HandledMeasurements;
        /// <summary>
        /// Reads one 4-byte float per list slot. A null slot still reads and discards its float so
        /// later models stay aligned with the payload. A payload that ends early stops the loop and
        /// leaves the remaining models unchanged.
        /// </summary>
        protected void HandleMeasurements(object sender, BTNotification notification)
        {
            if (Measurements == null || Measurements.Count() == 0)
            {
                return;
            }

            var reader = BTNotification.GetReader(notification.Bytes);

            foreach (var measurement in Measurements)
            {
                try
                {
                    if (measurement == null)
                    {
                        reader.ReadSingle();
                        continue;
                    }
                    ReadValue(measurement, reader);
                }
                catch (System.IO.EndOfStreamException)
                {
                    break;
                }
            }

            HandledMeasurements?.Invoke(this, new MeasurementArgs(Measurements.FirstOrDefault(meas => meas != null).Type));
        }

        /// <summary>
        /// Expects a non-null model, because HandleMeasurements filters out nulls before calling
        /// it.
        /// </summary>
        public virtual void ReadValue(MeasurementModel measurement, System.IO.BinaryReader reader)
        {
            double value = reader.ReadSingle();
            measurement.Ticks = NumFormatter.RoundToMultiplesOf(value, measurement.Resolution);
        }
        /// <summary>
        /// Reads an 8-byte double, unlike the 4-byte floats used for values.
        /// </summary>
        public virtual void ReadResolution(MeasurementModel measurement, System.IO.BinaryReader reader)
        {
            double resolution = reader.ReadDouble();
            measurement.Resolution = resolution;
        }

        /// <summary>
        /// Sends 6 bytes: sensorIndex, calIndex, then the float in BitConverter order. For example,
        /// sensor 1, cal 0 and 2.5f give 01 00 00 20 40 on little-endian. Either index outside 0 to
        /// 255 makes Convert.ToByte throw OverflowException.
        /// </summary>
        public async Task<bool> Calibrate(int sensorIndex, int calIndex, float value)
        {
            bool calOK = false;

            if(CalibrationCharacteristic != null)
            {
                var valueByte = BitConverter.GetBytes(value);
                var calibrationMessage = new byte[] { Convert.ToByte(sensorIndex), Convert.ToByte(calIndex) }.Concat(valueByte).ToArray();

                calOK = await CalibrationCharacteristic?.WriteValueAsync(calibrationMessage);
            }

            return calOK;
        }
    }
}
