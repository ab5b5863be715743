/*
 * Bindable summary row for one past session: when it happened, which device was used, a percentage
 * and how long it lasted. Each setter skips unchanged values and otherwise raises the
 * property-changed notification, so bound list views refresh only on real edits.
 */
using System;
using Prism.Mvvm;

namespace CPRMeter.Models
{
    public class Session : BindableBase
    {
        private DateTime _dateTime;
        private string _deviceName;
        private int _percentage;
        private TimeSpan _duration;
        
        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                // DateTime equality compares ticks only, so two values that differ only in Kind
                // count as equal and raise no event.
                if (value.Equals(_dateTime))
                    return;

                _dateTime = value;
                OnPropertyChanged();
            }
        }

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value))
                    return;

                _deviceName = value;
                OnPropertyChanged();
            }
        }

        public int Percentage
        {
            get => _percentage;
            set
            {
                // Both ints are boxed and compared by value, which gives the same result as ==.
                if (Equals(_percentage, value))
                    return;

                _percentage = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                if (value.Equals(_duration))
                    return;

                _duration = value;
                OnPropertyChanged();
            }
        }
    }
}
