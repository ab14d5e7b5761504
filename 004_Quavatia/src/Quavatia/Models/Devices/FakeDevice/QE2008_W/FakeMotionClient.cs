/*
 * Simulates accelerometer data for up to eight sensors so alignment can be exercised without
 * hardware. Start blanks the X, Y and Z readings, then picks or reuses a set of base angles for a
 * two- or four-sensor alignment with one sensor deliberately offset. It then starts a 100 ms
 * timer. Each tick writes jittered cos/sin values for every sensor and raises HandledMeasurements
 * three times per sensor. Stop has to follow a Start, because it works on the Timer that Start
 * created.
 */
using DalroVex;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Models.Sensors.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Quavatia.Models.Devices.FakeDevice.QE2008_W
{
    internal class FakeMotionClient
    {
        private List<float> InitialAngles;
        /// <summary>
        /// Counts the Starts since the current angle set was drawn and decides when a fresh set is
        /// drawn.
        /// </summary>
        private int MisalignedIndexCount;
        private int AlignmentSensors;
        private Timer Timer;

        public IEnumerable<SensorModelBase> Sensors => GetSensors?.Invoke();
        public Func<IEnumerable<SensorModelBase>> GetSensors { get; set; }

        public event EventHandler<MeasurementArgs> HandledMeasurements;

        public void Start(int alignmentSensors)
        {

            foreach (var stationSensor in GetSensors?.Invoke())
            {
                // Setting NaN and raising the three events blanks the readings before new
                // simulated values arrive.
                stationSensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.XAcceleration).Ticks = double.NaN;
                stationSensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.YAcceleration).Ticks = double.NaN;
                stationSensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.ZAcceleration).Ticks = double.NaN;
            }
            HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.XAcceleration));
            HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.YAcceleration));
            HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.ZAcceleration));

            // Switching between alignment modes resets the count, which forces a new angle set on
            // this call.
            if (AlignmentSensors != alignmentSensors) MisalignedIndexCount = 0;
            AlignmentSensors = alignmentSensors;

            // Values other than 2 and 4 keep the previous angle set but still bump the count and
            // start the timer.
            switch (AlignmentSensors)
            {
                case 2:
                    // A set is drawn when the count is 0 or above 3. Count 0 draws and becomes 1,
                    // the next three Starts reuse the set (1→2, 2→3, 3→4), and the fifth sees 4
                    // and draws again, so each set serves four Starts.
                    if (MisalignedIndexCount == 0 || MisalignedIndexCount > 3)
                    {
                        MisalignedIndexCount = 0;
                        var random = new Random();
                        InitialAngles = new List<float> { 0, 180, 0, 180, 0, 180, 0, 180 };
                        // The eight angles form four opposite pairs, and each pair is rotated by
                        // the same 0–179 degrees; a shift of 40 turns one pair into 40 and 220.
                        for (int i = 0; i < (InitialAngles.Count / 2); i++)
                        {
                            int pre_random = (random.Next(0, 180));
                            InitialAngles[2 * i] += pre_random;
                            InitialAngles[(2 * i) + 1] += pre_random;
                        }
                        // Next(0, 2) * 2 - 1 gives -1 or +1, which times 5–9 yields a misalignment
                        // of 5 to 9 degrees either way on one randomly chosen sensor.
                        int random2 = (random.Next(0, 2) * 2 - 1) * random.Next(5, 10);
                        InitialAngles[random.Next(0, this.Sensors.Count())] += random2;
                    }
                    break;
                case 4:
                    if (MisalignedIndexCount == 0 || MisalignedIndexCount > 3)
                    {
                        MisalignedIndexCount = 0;
                        var random = new Random();
                        // Two groups of four at 90-degree spacing, each shifted by the same 0–19
                        // degrees; the single offset below is 7 to 14 degrees either way.
                        InitialAngles = new List<float> { 0, 90, 180, 270, 0, 90, 180, 270 };
                        for (int i = 0; i < (InitialAngles.Count / 4); i++)
                        {
                            int pre_random = (random.Next(0, 20));
                            InitialAngles[4 * i] += pre_random;
                            InitialAngles[(4 * i) + 1] += pre_random;
                            InitialAngles[(4 * i) + 2] += pre_random;
                            InitialAngles[(4 * i) + 3] += pre_random;
                        }
                        int random2 = (random.Next(0, 2) * 2 - 1) * random.Next(7, 15);
                        InitialAngles[random.Next(0, this.Sensors.Count())] += random2;
                    }
                    break;
            }

            MisalignedIndexCount += 1;

            // Each Start creates a new timer. Its Elapsed event runs on a thread-pool thread, so
            // HandledMeasurements handlers are not called on the UI thread.
            Timer = new Timer();
            Timer.Interval = 100;
            Timer.Enabled = true;
            Timer.Elapsed += Timer_Elapsed;
        }

        public void Stop()
        {
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Enabled = false;
            Timer.Dispose();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var random = new Random();
            // Sensor i takes InitialAngles[i], so the sensor order must match the angle order.
            for (int i = 0; i < this.Sensors.Count(); i++)
            {
                var sensor = GetSensors?.Invoke().ElementAt(i);
                var initialAngle = InitialAngles[i];
                // Next(-1, 2) returns -1, 0 or 1, which gives a jitter of -0.1, 0 or +0.1 degrees
                // per tick.
                var currentAngle = initialAngle + random.Next(-1, 2) * .1f;
                (var x, var y, var z) = GetXYZ(currentAngle);
                sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.XAcceleration).Ticks = x;
                sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.YAcceleration).Ticks = y;
                sensor.Measurements.FirstOrDefault(meas => meas.Type == MeasurementType.ZAcceleration).Ticks = z;
                HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.XAcceleration));
                HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.YAcceleration));
                HandledMeasurements?.Invoke(this, new MeasurementArgs(MeasurementType.ZAcceleration));
            }

        }

        /// <summary>
        /// Converts degrees to a unit vector in the X–Z plane with Y fixed at 0: 90 degrees gives x
        /// ≈ 0 and z = 1, and 180 gives x = -1 and z ≈ 0.
        /// </summary>
        private (float x, float y, float z) GetXYZ(float angle)
        {
            var y = 0f;
            var x = Convert.ToSingle(Math.Cos((angle * Math.PI) / 180));
            var z = Convert.ToSingle(Math.Sin((angle * Math.PI) / 180));
            return (x, y, z);
        }
    }
}
