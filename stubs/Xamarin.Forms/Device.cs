// Stand-in for Xamarin.Forms: Device (platform Android, phone idiom, flags, and main-thread calls through the
// SynchronizationContext that was current when the Application was created or Forms.Init ran; with none, calls run inline).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum TargetIdiom
    {
        Unsupported,
        Phone,
        Tablet,
        Desktop,
        TV,
        Watch,
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        static SynchronizationContext mainContext;
        static IReadOnlyList<string> flags = Array.Empty<string>();

        public static string RuntimePlatform => Android;

        public static TargetIdiom Idiom { get; internal set; } = TargetIdiom.Phone;

        public static IReadOnlyList<string> Flags => flags;

        public static void SetFlags(IReadOnlyList<string> flags)
        {
            Device.flags = flags ?? Array.Empty<string>();
        }

        /// <summary>Takes the current SynchronizationContext as the main thread's, or none (then calls run inline).
        /// The Application constructor calls it, and so should the platform's Forms.Init.</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static void CaptureMainContext()
        {
            mainContext = SynchronizationContext.Current;
        }

        /// <summary>True on the main thread, and always when there is no main context.</summary>
        static bool IsMainThread => mainContext == null || SynchronizationContext.Current == mainContext;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (mainContext == null)
                action();
            else
                mainContext.Post(state => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                try
                {
                    return Task.FromResult(func());
                }
                catch (Exception ex)
                {
                    return Task.FromException<T>(ex);
                }
            }
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            mainContext.Post(state =>
            {
                try
                {
                    completion.SetResult(func());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            }, null);
            return completion.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return InvokeOnMainThreadAsync<Task>(() => funcTask()).Unwrap();
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            return InvokeOnMainThreadAsync<Task<T>>(() => funcTask()).Unwrap();
        }

        /// <summary>Calls <paramref name="callback"/> on the main thread every <paramref name="interval"/> while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            Timer timer = null;
            timer = new Timer(state => BeginInvokeOnMainThread(() =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    timer.Dispose();
                    throw;
                }
                if (again)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }
}
