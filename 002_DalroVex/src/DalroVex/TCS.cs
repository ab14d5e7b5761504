/*
 * A task completion source that completes itself with a default value when its timeout elapses,
 * and reports such timeouts to App Center Analytics.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DalroVex
{
    /// <summary>
    /// A thread-complete sync, which logs timeouts. Major issues abound in shutting down blue tooth connections.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TCS<T> : TaskCompletionSource<T>
    {
        public bool LogTimeouts { get; set; } = true;

        string Name { get; }

        CancellationTokenSource CT { get; set; }

        public TCS(string name, T defaultValue, int timeout = 1000)
        {
            Name = name;
            CT = new CancellationTokenSource(timeout);
            // The callback runs once when the token cancels. TrySetResult returns false if the
            // task was already completed, so only a real timeout is logged. For example, a 20000
            // ms connect source still pending after 20 s completes with false and logs Time as
            // "20000 ms".
            CT.Token.Register(() =>
            {
                bool timedOut = TrySetResult(defaultValue);
                CT.Dispose();
                if (timedOut && LogTimeouts)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Task Timed Out", new Dictionary<string, string>()
                    {
                        { "Name", Name },
                        { "Type", typeof(T).Name },
                        { "Time", timeout.ToString()+" ms" }
                    });
                }
            }, false);

        }

        ~TCS()
        {
            CT.Dispose();
            
        }



    }

}
