// Stand-in for Zalrevel.Life.Charts (the meter maker's chart library, not served here): axis points and
// data, and the shared time window of the timeline charts, written from the app's models and TimelinePage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Zalrevel.Life.Charts.Abstractions;
using Zalrevel.Life.Charts.Interfaces;

namespace Zalrevel.Life.Charts.Interfaces
{
    public interface ITimeWindow : INotifyPropertyChanged
    {
        DateTime From { get; }
        DateTime To { get; }
        DateTime CenterTime { get; }
        void Set(DateTime from, DateTime to);
    }
}

namespace Zalrevel.Life.Charts.Abstractions
{
    public interface IAxisData
    {
        IList<AxisPoint> Points { get; }
    }

    /// <summary>
    /// A chart series that may be filled from one thread while another reads it; readers get a copy.
    /// </summary>
    public class AsyncSafeChartData
    {
        private readonly List<AxisPoint> _points = new List<AxisPoint>();

        public void Add(AxisPoint point)
        {
            lock (_points)
            {
                _points.Add(point);
            }
        }

        public void Clear()
        {
            lock (_points)
            {
                _points.Clear();
            }
        }

        public IReadOnlyList<AxisPoint> Points
        {
            get
            {
                lock (_points)
                {
                    return _points.ToArray();
                }
            }
        }
    }
}

namespace Zalrevel.Life.Charts
{
    public class AxisPoint : INotifyPropertyChanged
    {
        public AxisPoint(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; }

        public double Value { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class AxisData : IAxisData
    {
        public IList<AxisPoint> Points { get; } = new List<AxisPoint>();
    }

    /// <summary>
    /// The visible time window shared by the charts of one page. Set moves the window; setting
    /// CenterTime moves it and keeps its width.
    /// </summary>
    public class FixedCanvasSynchronisationContext : ITimeWindow
    {
        private DateTime _from;
        private DateTime _to;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime From => _from;

        public DateTime To => _to;

        public DateTime CenterTime
        {
            get => _from + TimeSpan.FromTicks((_to - _from).Ticks / 2);
            set
            {
                var half = TimeSpan.FromTicks((_to - _from).Ticks / 2);
                Set(value - half, value + half);
            }
        }

        public void Set(DateTime from, DateTime to)
        {
            if (from == _from && to == _to)
            {
                return;
            }

            _from = from;
            _to = to;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(From)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(To)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CenterTime)));
        }
    }
}
