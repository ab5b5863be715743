/*
 * Extension methods for common Reactive Extensions patterns in the app. They choose the schedulers
 * for observing and subscribing, handle errors through callbacks or default values, and turn
 * INotifyPropertyChanged events into streams of property names. Others subscribe without handling
 * the values. ReactiveUI's RxApp schedulers supply the main thread and the task pool, and
 * OnLanguagePropertyChanged chains OnPropertyChange with OnMainThread.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using I18NPortable;
using ReactiveUI;

namespace CPRMeter.Utils
{
    public static class ReactiveExtensions
    {
        /// <summary>
        /// A null scheduler skips that step. observeOn sets where notifications are delivered, and
        /// subscribeOn sets where the subscription itself is made.
        /// </summary>
        public static IObservable<T> OnThreads<T>(this IObservable<T> observable, IScheduler observeOn, IScheduler subscribeOn)
        {
            if (observeOn != null)
                observable = observable.ObserveOn(observeOn);

            if (subscribeOn != null)
                observable = observable.SubscribeOn(subscribeOn);

            return observable;
        }

        public static IObservable<T> OnDefaultThreads<T>(this IObservable<T> observable)
        {
            // Values arrive on the task pool while the subscription is set up on the main thread.
            return observable.OnThreads(RxApp.TaskpoolScheduler, RxApp.MainThreadScheduler);
        }

        public static IObservable<T> OnMainThread<T>(this IObservable<T> observable)
        {
            return observable.OnThreads(RxApp.MainThreadScheduler, RxApp.MainThreadScheduler);
        }

        public static IObservable<T> CatchFinally<T>(this IObservable<T> observable, Action<Exception> onException = null, Action onFinally = null, IObservable<T> exceptionResult = null)
        {
            // The exception goes to onException first. It is then replaced by exceptionResult when
            // one is given, or raised again through Observable.Throw.
            observable = observable.Catch<T, Exception>(ex =>
            {
                onException?.Invoke(ex);
                return exceptionResult ?? Observable.Throw<T>(ex);
            });

            // Finally runs onFinally after completion, after an error or when the subscription is
            // disposed.
            if (onFinally != null)
                observable = observable.Finally(onFinally);

            return observable;
        }

        public static IObservable<T> CatchWithDefault<T>(this IObservable<T> observable)
        {
            // Any error becomes a single default(T) value followed by completion.
            return observable.Catch<T, Exception>(ex =>
            {
                return Observable.Return(default(T));
            });

        }

        public static IObservable<T> CatchFinally<T, TException>(this IObservable<T> observable, Action<TException> onException = null, Action onFinally = null, IObservable<T> exceptionResult = null) where TException : Exception
        {
            // Every exception is caught, not only TException. When the type does not match,
            // onException receives null.
            observable = observable.Catch<T, Exception>(ex =>
            {
                if (ex is TException exception)
                    onException?.Invoke(exception);
                else
                    onException?.Invoke(default);

                return exceptionResult ?? Observable.Throw<T>(ex);
            });

            if (onFinally != null)
                observable = observable.Finally(onFinally);

            return observable;
        }

        public static IObservable<string> OnAnyPropertyChange(this INotifyPropertyChanged source)
        {
            // The handler is attached on each subscription and detached when that subscription is
            // disposed.
            return Observable.FromEventPattern
                                <PropertyChangedEventHandler, PropertyChangedEventArgs>(
                                    handler => new PropertyChangedEventHandler(handler),
                                    h => source.PropertyChanged += h,
                                    h => source.PropertyChanged -= h)
                             .Select(x => x.EventArgs.PropertyName);
        }

        public static IObservable<string> OnPropertyChange(this INotifyPropertyChanged source, string propertyName)
        {
            // Only exact name matches pass. Events raised with a null or empty name, meaning all
            // properties changed, are filtered out.
            return source.OnAnyPropertyChange().Where(p => p == propertyName);
        }

        public static void RunObservableAsync<T>(this IObservable<T> asyncSubject)
        {
            async Task<T> TaskFunc()
            {
                // Awaiting an observable yields its last value once it completes.
                return await asyncSubject.GetAwaiter();
            }

            // The task is not kept, so its result and any exception never reach the caller.
            Task.Run(TaskFunc);
        }

        public static IObservable<string> OnLanguagePropertyChanged(this II18N localization)
        {
            return localization.OnPropertyChange(nameof(localization.Locale)).OnMainThread();
        }
        
        public static IDisposable SubscribeOnMainThread<T>(this IObservable<T> observable, Action<T> onAction)
        {
            return observable.Subscribe(obj =>
            {
                // Each value is scheduled on the main thread separately. Only values are handled
                // here, with no callbacks for errors or completion.
                Scheduler.Schedule(RxApp.MainThreadScheduler, () => onAction?.Invoke(obj));
            });
        }
        
        public static IDisposable SubscribeWithoutResult<T>(this IObservable<T> observable)
        {
            // Subscribes only to start the sequence and its side effects, discarding every value.
            return observable.Subscribe(x => { });
        }
    }
}
