/*
 * A countdown built on a System.Timers.Timer that counts elapsed time upward in fixed steps until
 * it passes a target, then stops itself and invokes OnCountdownElapsedAction. Start, Stop and
 * Restart manage one Elapsed subscription, and the three properties raise change notifications
 * only when their values differ. Because System.Timers.Timer has no SynchronizingObject here,
 * ticks, property notifications and the completion action run on thread-pool threads.
 */
using System;

namespace Quavatia.Util
{
    public class Countdown : ViewModelBase
    {

        /// <summary>
        /// Each tick adds exactly Interval (100 ms) to ElapsedTime, so elapsed time is ticks
        /// counted times 100 ms, not measured clock time.
        /// </summary>
        System.Timers.Timer Timer = new System.Timers.Timer() { Interval = 100, Enabled = false, AutoReset = true };
        bool _IsRunning;
        TimeSpan _CountdownTarget;
        TimeSpan _ElapsedTime;

        public static Countdown StartNew(TimeSpan countdownTime)
        {
            var countdown = new Countdown();
            countdown.Start(countdownTime);
            return countdown;
        }

        public Action OnCountdownElapsedAction { get; set; }

        /// <summary>
        /// Reuses the current CountdownTarget; with the default zero target the first tick (100 ms)
        /// already passes it and ends the countdown.
        /// </summary>
        public void Start()
        {
            ElapsedTime = TimeSpan.FromMilliseconds(0); // reset
            // Removing before adding keeps a single subscription, so a second Start doesn't make
            // each tick add 200 ms.
            Timer.Elapsed -= OnCountdownElapsed;
            Timer.Elapsed += OnCountdownElapsed;
            IsRunning = true;
            Timer.Start();
        }

        public void Start(TimeSpan countdownTime)
        {
            CountdownTarget = countdownTime;
            ElapsedTime = TimeSpan.FromMilliseconds(0); // reset

            Timer.Elapsed -= OnCountdownElapsed;
            Timer.Elapsed += OnCountdownElapsed;
            IsRunning = true;
            Timer.Start();
        }

        void OnCountdownElapsed(object sender, System.Timers.ElapsedEventArgs e) => UpdateActualValueAndCheckForCompleteness();

        void UpdateActualValueAndCheckForCompleteness()
        {
            ElapsedTime += TimeSpan.FromMilliseconds(Timer.Interval);

            // Completion needs elapsed to strictly exceed the target: with a 1 s target the tenth
            // tick gives 1000 ms (difference 0, not < 0), and the eleventh at 1100 ms ends it.
            if (CountdownTarget.TotalMilliseconds - ElapsedTime.TotalMilliseconds < 0)
            {
                // Stopping before the callback means a callback that calls Start or Restart isn't
                // undone afterwards.
                Stop();
                OnCountdownElapsedAction?.Invoke();
            }
        }

        public void Stop()
        {
            Timer.Elapsed -= OnCountdownElapsed;
            Timer.Stop();
            IsRunning = false;
        }

        /// <summary>
        /// The target is checked on every tick, so raising it while running extends the countdown
        /// and lowering it below ElapsedTime ends it on the next tick.
        /// </summary>
        public void Add(TimeSpan addition) => CountdownTarget += addition;

        public void Substract(TimeSpan decreasement) => CountdownTarget -= decreasement;

        public void Restart()
        {
            Stop();
            // Start(TimeSpan) resets ElapsedTime, so the full target is counted again.
            Start(CountdownTarget);
        }

        public bool IsRunning 
        {
            get => _IsRunning; 
            set
            {
                if (value != _IsRunning)
                {
                    _IsRunning = value;
                    OnPropertyChanged();
                }
            }
        }
        public TimeSpan CountdownTarget 
        {
            get => _CountdownTarget;
            set
            {
                if (value != _CountdownTarget)
                {
                    _CountdownTarget = value;
                    OnPropertyChanged();
                }
            }
        
        }
        public TimeSpan ElapsedTime 
        {
            get => _ElapsedTime;
            set
            {
                if (value != _ElapsedTime)
                {
                    _ElapsedTime = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
