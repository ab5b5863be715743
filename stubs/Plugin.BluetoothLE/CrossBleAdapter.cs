// Stand-in for Plugin.BluetoothLE 6.x (not served here): the adapter status the app reads and watches, and
// OpenSettings. The host's "bluetooth on|off" command sets the status through SetStatus (team contract).
// No public type named Device is declared here (it would clash with Xamarin.Forms.Device in the app).
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Plugin.BluetoothLE
{
    public enum AdapterStatus
    {
        Unknown,
        Resetting,
        Unsupported,
        Unauthorized,
        PoweredOff,
        PoweredOn
    }

    public interface IAdapter
    {
        /// <summary>Emits the current status on subscription, then every change.</summary>
        IObservable<AdapterStatus> WhenStatusChanged();

        void OpenSettings();

        /// <summary>Host hook: the platform's Bluetooth was switched.</summary>
        void SetStatus(AdapterStatus status);
    }

    public static class CrossBleAdapter
    {
        public static IAdapter Current { get; } = new HostAdapter();
    }

    internal sealed class HostAdapter : IAdapter
    {
        private readonly List<IObserver<AdapterStatus>> _observers = new List<IObserver<AdapterStatus>>();

        public AdapterStatus Status { get; private set; } = AdapterStatus.PoweredOn;

        public IObservable<AdapterStatus> WhenStatusChanged() => new StatusObservable(this);

        public void OpenSettings() => HostScreen.Show("Opened Bluetooth settings");

        public void SetStatus(AdapterStatus status)
        {
            IObserver<AdapterStatus>[] observers;
            lock (_observers)
            {
                if (Status == status)
                {
                    return;
                }
                Status = status;
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnNext(status);
            }
        }

        private sealed class StatusObservable : IObservable<AdapterStatus>
        {
            private readonly HostAdapter _adapter;

            public StatusObservable(HostAdapter adapter)
            {
                _adapter = adapter;
            }

            public IDisposable Subscribe(IObserver<AdapterStatus> observer)
            {
                lock (_adapter._observers)
                {
                    _adapter._observers.Add(observer);
                }
                observer.OnNext(_adapter.Status);
                return new Subscription(() =>
                {
                    lock (_adapter._observers)
                    {
                        _adapter._observers.Remove(observer);
                    }
                });
            }
        }

        private sealed class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }
}
