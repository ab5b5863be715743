/*
 * Chart axis point at a given time that can also carry a title and a point type. It extends the
 * charting library's AxisPoint and raises that class's property-changed notification with explicit
 * names. Bound chart labels therefore update when a title or type is set after construction.
 */
using System;
using Zalrevel.Life.Charts;

namespace CPRMeter.Models
{
    public class TimePointModel : AxisPoint
    {
        /// <summary>
        /// Until set, these hold false, the enum's default value and null.
        /// </summary>
        private bool _isContainsTitle;
        private PointType _pointType;
        private string _title;

        public bool IsContainsTitle
        {
            get => _isContainsTitle;
            set
            {
                if (_isContainsTitle == value)
                    return;

                _isContainsTitle = value;
                OnPropertyChanged(nameof(IsContainsTitle));
            }
        }

        public PointType PointType
        {
            get => _pointType;
            set
            {
                if (_pointType == value)
                    return;

                _pointType = value;
                OnPropertyChanged(nameof(PointType));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// The setter runs after the base constructor has stored the time. Passing true raises one
        /// change notification during construction.
        /// </summary>
        public TimePointModel(DateTime time, bool isContainsTitle) : base(time)
        {
            IsContainsTitle = isContainsTitle;
        }

        /// <summary>
        /// The field already holds false, so the setter returns early and no event fires here.
        /// </summary>
        public TimePointModel(DateTime time) : base(time)
        {
            IsContainsTitle = false;
        }
    }
}
