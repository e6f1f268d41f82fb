using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Reactive.Linq;
namespace ScanPayGo.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Callbacks run on the synchronization context of the caller, the UI thread's when it
        /// subscribes from the UI thread.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext)
        {
            return obs.ObserveOn(SynchronizationContext.Current).Subscribe(onNext);
        }

        /// <summary>
        /// Same scheduling as above, with errors routed to onError.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext, Action<Exception> onError)
        {
            return obs.ObserveOn(SynchronizationContext.Current).Subscribe(onNext, onError);
        }

        /// <summary>
        /// Same scheduling, also passing completion to onComplete.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext, Action<Exception> onError, Action onComplete)
        {
            return obs.ObserveOn(SynchronizationContext.Current).Subscribe(onNext, onError, onComplete);
        }
    }
}
