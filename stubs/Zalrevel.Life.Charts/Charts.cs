// Stand-in for Zalrevel.Life.Charts (the meter maker's chart library, not served here): axis points and
// data, and the shared time window of the timeline charts, written from the app's models and TimelinePage.
using System;
using System.ComponentModel;
using Zalrevel.Life.Charts.Abstractions;

namespace Zalrevel.Life.Charts.Interfaces
{
    /// <summary>DeviceModel imports this namespace and uses nothing in it; the interface keeps the namespace.</summary>
    public interface ITimeWindow
    {
    }
}

namespace Zalrevel.Life.Charts.Abstractions
{
    public interface IAxisData
    {
    }

    /// <summary>A chart series; the app's models hold them but nothing fills or reads them.</summary>
    public class AsyncSafeChartData
    {
    }
}

namespace Zalrevel.Life.Charts
{
    public class AxisPoint : INotifyPropertyChanged
    {
        public AxisPoint(DateTime time)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class AxisData : IAxisData
    {
    }

    /// <summary>
    /// The visible time window shared by the charts of one page. Set moves the window.
    /// </summary>
    public class FixedCanvasSynchronisationContext : INotifyPropertyChanged
    {
        private DateTime _from;
        private DateTime _to;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime From => _from;

        public DateTime To => _to;

        public DateTime CenterTime => _from + TimeSpan.FromTicks((_to - _from).Ticks / 2);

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
