/*
 * Simulates battery drain for a fake device. Each battery from the GetBatteries delegate is reset
 * to 100 and gets its own System.Timers.Timer, which moves the level by one per tick and turns it
 * around at 0 and 100. HandledBatteriesStatus is raised after each reset and after every tick so
 * listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Quavatia.Models.Sensors.Interfaces;

namespace Quavatia.Models.Devices.FakeDevice
{
    class FakeBatteryClient
    {
        IEnumerable<IBatteryStatus> Batteries;

        public Func<IEnumerable<IBatteryStatus>> GetBatteries { get; set; }

        List<Timer> Timers = new List<Timer>();

        /// <summary>
        /// GetBatteries must be assigned before this call. The list it returns is iterated right
        /// away.
        /// </summary>
        public void InitializeClient()
        {
            Batteries = GetBatteries?.Invoke();
            foreach (IBatteryStatus battery in Batteries)
            {
                InitializeBatteryDrainSimulation(battery);
            }
        }

        public void InitializeClientWithRandomDrainInterval()
        {
            Batteries = GetBatteries?.Invoke();
            Random random = new Random();
            // Random.Next excludes its upper bound, so each battery ticks every 10000 to 59999 ms.
            // This keeps several batteries out of step.
            foreach (IBatteryStatus battery in Batteries)
                InitializeBatteryDrainSimulation(battery, random.Next(10000, 60000));
        }

        public event EventHandler HandledBatteriesStatus;

        /// <summary>
        /// With the default interval, draining from 100 to 0 takes 100 ticks of 60 s. The timer
        /// starts when it is created and is kept in Timers so StopClient can disable it.
        /// </summary>
        void InitializeBatteryDrainSimulation(IBatteryStatus battery, int drainInterval = 60000)
        {
            battery.BatteryLevel = 100;
            HandledBatteriesStatus?.Invoke(this, EventArgs.Empty);
            var timer = new Timer() { Interval = drainInterval, Enabled = true };
            timer.Elapsed += (sender, args) => Timer_Elapsed(battery);
            Timers.Add(timer);
        }

        public void StopClient()
        {
            foreach (var timer in Timers)
            {
                timer.Elapsed -= (sender, args) => Timer_Elapsed(Batteries.ElementAt(Timers.IndexOf(timer)));
                timer.Enabled = false;
            }
        }

        /// <summary>
        /// Example: a discharging battery at 1 drops to 0 and switches to Charging. It then climbs
        /// one per tick back to 100, where it switches to Discharging.
        /// </summary>
        void Timer_Elapsed(IBatteryStatus battery)
        {
            if (battery.BatteryChargeState == StatusEnum.Discharging)
                battery.BatteryLevel -= 1;
            else
                battery.BatteryLevel += 1;

            if (battery.BatteryLevel == 0 || battery.BatteryLevel == 100)
                battery.BatteryChargeState = battery.BatteryLevel == 0 ? StatusEnum.Charging : StatusEnum.Discharging;
            HandledBatteriesStatus?.Invoke(this, EventArgs.Empty);
        }
    }
}
