using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

using DalroVex.Bluetooth;
using Quavatia.Util;
using Quavatia.Models.Sensors.Interfaces;

using Xamarin.Forms;

namespace Quavatia.Models.Devices.BLEClients
{
    /// <summary>
    /// Client for communication with Bluetooth module service for updating display and LEDs
    /// </summary>
    internal class UIClient : BLEClientBase
    {
        /// <summary>
        /// The LED and display characteristics are taken at indices 2 and 3 of this service.
        /// </summary>
        public Guid LEDCharacteristicUuid => GetGuidFromServiceByIndex(2);
        public Guid DisplayCharacteristicUuid => GetGuidFromServiceByIndex(3);

        public override Guid ServiceUuid { get; set; } = Guid.Parse("de371400-498f-429d-aabe-49027b53ecdb");

        // use for updattion of LEDs, must contain all existing client instances
        // to know which one to update
        public Func<IEnumerable<ILEDConfigurableSensor>> GetSensors { get; set; }

        // local store of clients availbale for LED updates
        private List<ILEDConfigurableSensor> Sensors;

        // helper store to identify last value for updatye, because instance
        // arguments are passed via subscribed event so we are ensured that
        // we can update LED data for actual client
        private List<LEDModeChangeRequest> LEDColors = new List<LEDModeChangeRequest>();

        //synchroniztion of configuration changes
        private SemaphoreSlim Mutex = new SemaphoreSlim(1);

        protected AbstractBTCharacteristic LEDCharacteristic;
        protected AbstractBTCharacteristic DisplayCharacteristic;

        // Use countdown to minimize number of colors updates thus
        // prevent overpopulation of BLE connection by many unfinished updates.
        // Type countdown waits for last update and waits before executing next update.
        // Countdown duration was established on base of expermientation.
        private List<Countdown> Countdowns = new List<Countdown>();

        //---------------------------------------------------
        public void ReadSensorsList()
        {
            // The order of this snapshot defines the LED index each sensor gets in messages to the
            // module.
            if (GetSensors != null)
                Sensors = GetSensors().ToList();
        }

        public async override Task<bool> InitClient()
        {
            // set active devCharacteristics
            LEDCharacteristic = Device?.GetCharacteristic(ServiceUuid, LEDCharacteristicUuid);
            DisplayCharacteristic = Device?.GetCharacteristic(ServiceUuid, DisplayCharacteristicUuid);

            ReadSensorsList();

            // Without the LED characteristic, init fails before any sensor event is subscribed.
            if (LEDCharacteristic == null)
                return false;

            if (Sensors != null)
            {
                // LEDColors and Countdowns are filled in sensor order, so entry i of each belongs
                // to Sensors[i]; the change handler relies on this alignment.
                foreach (var sensor in Sensors)
                {
                    LEDColors.Add(new LEDModeChangeRequest { HasChanged = false });
                    // A 10 ms debounce per sensor.
                    Countdowns.Add(new Countdown { CountdownTarget = TimeSpan.FromMilliseconds(10) });

                    sensor.LEDColorChanged += OnSensorLEDChangeRequest;
                }
            }

            return await base.InitClient();
        }

        public override Task StopClient()
        {
            // unsubscribe events
            if (Sensors != null)
            {
                foreach (var sensor in Sensors)
                    sensor.LEDColorChanged -= OnSensorLEDChangeRequest;
            }

            return base.StopClient();
        }

        private void OnSensorLEDChangeRequest(object sender, EventArgs e)
        {
            var sensor = sender as ILEDConfigurableSensor;
            // The sender must be one of Sensors; otherwise the index is -1 and the list access
            // throws.
            int index = Sensors.IndexOf(sensor);

            var countdown = Countdowns[index];
            // While the countdown runs, each new change postpones the write, so a burst of changes
            // yields one write.
            if (countdown.IsRunning)
            {
                countdown.Restart();
            }
            else
            {
                // The callback is built once per countdown, captures this sensor and index, and is
                // reused on later starts.
                if (countdown.OnCountdownElapsedAction == null)
                {
                    countdown.OnCountdownElapsedAction = async () => 
                    {
                        // The semaphore serialises LED writes from all sensors, so only one write
                        // to the characteristic is in flight.
                        await Mutex.WaitAsync();
                        try
                        {
                            var configurationRequest = LEDColors.ElementAt(index);
                            if (configurationRequest == null)
                                return;

                            // The config is read when the countdown elapses, not when the event
                            // fired, so the latest config is sent.
                            configurationRequest.Config = sensor.CurrentLEDConfig;
                            configurationRequest.HasChanged = true;

                            if (configurationRequest.HasChanged)
                            {
                                await ChangeLEDConfiguration(configurationRequest.Config, index);
                                configurationRequest.HasChanged = false;
                            }
                        }
                        finally
                        {
                            Mutex.Release();
                        }
                    };
                }
                countdown.Start();
            }
        }

        private class LEDModeChangeRequest
        {
            public ILEDConfiguration Config { get; set; }
            public bool HasChanged { get; set; }
        }

        public async Task<bool> ChangeLEDConfiguration(ILEDConfiguration configuration, int sensorIndex)
        {
            if (LEDCharacteristic == null || configuration == null)
                return false;

            // setting led mode for selected SensorIndex; currentlu one led per sensor
            // so index maches to LED index on module.
            byte[] msg = Concat(new Byte[] { Convert.ToByte(sensorIndex) },
                                new Byte[] { Convert.ToByte(configuration.LEDMode) });

            switch (configuration.LEDMode)
            {
                case LEDMode.Static:
                    LEDStatic staticConf = configuration as LEDStatic;
                    // Colour components in 0..1 are scaled to 0..255 with Convert.ToByte rounding,
                    // e.g. 0.5 gives 127.5, which becomes 128.
                    var staticColorBytes = new byte[] { Convert.ToByte(staticConf.Color.R * 255), Convert.ToByte(staticConf.Color.G * 255), Convert.ToByte(staticConf.Color.B * 255) };
                    msg = Concat(msg, staticColorBytes);
                    break;
                case LEDMode.Blink:
                    LEDBlink blinkConf = configuration as LEDBlink;
                    var blinkColorBytes = new byte[] { Convert.ToByte(blinkConf.Color.R * 255), Convert.ToByte(blinkConf.Color.G * 255), Convert.ToByte(blinkConf.Color.B * 255) };
                    msg = Concat(msg, blinkColorBytes);
                    // Layout is index, mode, R, G, B, then the OnTime and OffTime bytes in
                    // platform byte order, as produced by BitConverter.
                    msg = Concat(msg, Concat(BitConverter.GetBytes(blinkConf.OnTime), BitConverter.GetBytes(blinkConf.OffTime)));
                    break;
                case LEDMode.Fade:
                    LEDFade fadeConf = configuration as LEDFade;
                    var fadeColorBytes = new byte[] { Convert.ToByte(fadeConf.Color.R * 255), Convert.ToByte(fadeConf.Color.G * 255), Convert.ToByte(fadeConf.Color.B * 255) };
                    msg = Concat(msg, fadeColorBytes);
                    msg = Concat(msg, Concat(BitConverter.GetBytes(fadeConf.OnTime), BitConverter.GetBytes(fadeConf.OffTime)));
                    break;
                // Pulses mode is not sent; the method returns false without writing.
                case LEDMode.Pulses:
                    return false;
            }

            return await LEDCharacteristic.WriteValueAsync(msg);
        }

        /// <summary>
        /// Sends data to the led characteristic with requested sensor index and the color in the form below.
        /// The bytes are sent in the following order: 
        ///     LED_index,
        ///     R, G, B as color component * 255
        ///     For Example (OFF - black): { 0x0, 0, 0, 0 }
        /// </summary>
        public async Task<bool> ChangeLEDColor(Color color, int sensorIndex)
        {
            if (LEDCharacteristic == null)
                return false;

            // No mode byte here, unlike ChangeLEDConfiguration, so the message is 4 bytes, e.g.
            // white is { index, 255, 255, 255 }.
            byte[] msg = Concat(new Byte[] { Convert.ToByte(sensorIndex) },
                                new Byte[] { Convert.ToByte(color.R * 255),
                                             Convert.ToByte(color.G * 255),
                                             Convert.ToByte(color.B * 255)});

            return await LEDCharacteristic.WriteValueAsync(msg);
        }

        /// <summary>
        /// Returns the contents of firstArray followed by those of secondArray.
        /// </summary>
        private Byte[] Concat(Byte[] firstArray, Byte[] secondArray)
        {
            Byte[] destination = firstArray;
            Array.Resize(ref destination, firstArray.Length + secondArray.Length);
            Buffer.BlockCopy(secondArray, 0, destination, firstArray.Length, secondArray.Length);

            return destination;
        }
    }
}
