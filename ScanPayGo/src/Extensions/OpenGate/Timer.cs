/*
 * Repeats a callback at a fixed interval through Device.StartTimer until Stop is called. Start
 * captures the current cancellation source and each tick checks it; once it is cancelled, the tick
 * returns false, which ends the repetition without calling back.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace ScanPayGo.Extensions.OpenGate
{
    public class Timer
    {
        readonly TimeSpan timeSpan;
        readonly Action callback;
        /// <summary>
        /// Each Timer has its own source, so stopping one leaves the others running.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;

        public Timer(TimeSpan timeSpan, Action callback)
        {
            this.timeSpan = timeSpan;
            this.callback = callback;
            cancellationTokenSource = new CancellationTokenSource();
        }

        public void Start()
        {
            var ct = cancellationTokenSource;
            Device.StartTimer(
                timeSpan,
                () =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        return false;
                    }
                    callback.Invoke();
                    return true;
                });
        }

        public void Stop()
        {
            // Swapping in a fresh source before cancelling the old one lets a later Start run
            // again, while runs started before Stop still see the cancelled source.
            var cts = Interlocked.Exchange(
                ref cancellationTokenSource,
                new CancellationTokenSource());
            cts.Cancel();

        }
    }
}
