using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
namespace ScanPayGo.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Despite the name, DefaultScheduler runs callbacks on pool threads, not the UI thread.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext)
        {
            return obs.ObserveOn(DefaultScheduler.Instance).Subscribe(onNext);
        }

        /// <summary>
        /// Same scheduling as above, with errors routed to onError.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext, Action<Exception> onError)
        {
            return obs.ObserveOn(DefaultScheduler.Instance).Subscribe(onNext, onError);
        }

        /// <summary>
        /// Same scheduling, also passing completion to onComplete.
        /// </summary>
        public static IDisposable SubOnMainThread<T>(this IObservable<T> obs, Action<T> onNext, Action<Exception> onError, Action onComplete)
        {
            return obs.ObserveOn(DefaultScheduler.Instance).Subscribe(onNext, onError, onComplete);
        }
    }
}
