/*
 * Shows a recorded CPR session on a timeline and lets the user press the compressions chart to see
 * one compression's details. When the binding context becomes a TimelineViewModel with a session,
 * the page builds a 30-second time window starting at the session's SessionEndTime, exposes it as
 * SynchronisationContext and copies the chart mask limits from the view model. Every CenterTime
 * change on that window passes through a clamp that pins the window to the start or end of the
 * session span. A press maps the touch X position to a time inside the window, finds the
 * compression covering that time and fills the bound detail texts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.ViewModels;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using Zalrevel.Life.Charts;
using CPRMeter.Helpers;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace CPRMeter.Pages
{
    public partial class TimelinePage : BasePage
    {
        /// <summary>
        /// Current view model, kept so its PropertyChanged handler can be detached when the binding
        /// context is replaced.
        /// </summary>
        private TimelineViewModel _bc;
        /// <summary>
        /// Last touch location in canvas pixels; ReDrawCompressionDetails reads it instead of
        /// taking a parameter.
        /// </summary>
        private SKPoint currentPoint;
        /// <summary>
        /// Last CenterTime the clamp handler recorded; a notification whose CenterTime equals it is
        /// ignored.
        /// </summary>
        private DateTime previousCenterValue;
        private readonly IStatusBarService _statusBarService;
        /// <summary>
        /// Width of the visible window in seconds, set to 30 by InitializeSynchronizationContext.
        /// </summary>
        double _intervalWindow;
        public double IntervalWindow
        {
            get => _intervalWindow;
            set
            {
                if (_intervalWindow == value)
                    return;
                _intervalWindow = value;
                OnPropertyChanged();
            }
        }

        private CompressionModel compressionData;
        public CompressionModel CompressionData
        {
            get => compressionData;
            set
            {
                if (Equals(compressionData, value))
                    return;
                compressionData = value;
                OnPropertyChanged();
            }

        }


        /// <summary>
        /// Half the window width (15 s), used as the clamp margin around the session's start and
        /// end.
        /// </summary>
        double _halfIntervalWindow;
        public double HalfIntervalWindow
        {
            get => _halfIntervalWindow;
            set
            {
                if (_halfIntervalWindow == value)
                    return;
                _halfIntervalWindow = value;
                OnPropertyChanged();
            }
        }

        private FixedCanvasSynchronisationContext synchronisationContext;
        public FixedCanvasSynchronisationContext SynchronisationContext
        {
            get => synchronisationContext;
            set
            {
                if (Equals(synchronisationContext, value))
                    return;
                synchronisationContext = value;
                OnPropertyChanged();
            }

        }

        double _rateChartLowerMaskYValue;
        public double RateChartLowerMaskYValue
        {
            get => _rateChartLowerMaskYValue;
            set
            {
                if (_rateChartLowerMaskYValue == value)
                    return;
                _rateChartLowerMaskYValue = value;
                OnPropertyChanged();
            }
        }

        double _rateChartUpperMaskYValue;
        public double RateChartUpperMaskYValue
        {
            get => _rateChartUpperMaskYValue;
            set
            {
                if (_rateChartUpperMaskYValue == value)
                    return;
                _rateChartUpperMaskYValue = value;
                OnPropertyChanged();
            }
        }

        double _compressionChartLowerMaskYValue;
        public double CompressionsChartLowerMaskYValue
        {
            get => _compressionChartLowerMaskYValue;
            set
            {
                if (_compressionChartLowerMaskYValue == value)
                    return;
                _compressionChartLowerMaskYValue = value;
                OnPropertyChanged();
            }
        }

        private bool _positionChanging;
        public bool PositionChanging
        {
            get => _positionChanging;
            set
            {
                if (_positionChanging == value)
                    return;
                _positionChanging = value;
                OnPropertyChanged();
            }
        }

        private bool _chartPositionChanging;
        public bool ChartPositionChanging
        {
            get => _chartPositionChanging;
            set
            {
                if (_chartPositionChanging == value)
                    return;
                _chartPositionChanging = value;
                OnPropertyChanged();
            }
        }

        private string peakForce;
        public string PeakForce
        {
            get => peakForce;
            set
            {
                if (peakForce == value)
                    return;
                peakForce = value;
                OnPropertyChanged();
            }

        }

        private string rate;
        public string Rate
        {
            get => rate;
            set
            {
                if (rate == value)
                    return;
                rate = value;
                OnPropertyChanged();
            }
        }

        private string depth;
        public string Depth
        {
            get => depth;
            set
            {
                if (depth == value)
                    return;
                depth = value;
                OnPropertyChanged();
            }

        }

        private string time;
        public string Time
        {
            get => time;
            set
            {
                if (time == value)
                    return;
                time = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// The status bar is hidden at construction as well as in OnAppearing, and safe-area insets
        /// apply only on iOS.
        /// </summary>
        public TimelinePage(IStatusBarService statusBarService)
        {
            _statusBarService = statusBarService;

            On<iOS>().SetUseSafeArea(true);

            InitializeComponent();

            _statusBarService.HideStatusBar();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Prism sets BindingContext to null when it destroys the page, and a session that is
            // not stored arrives later with the navigation parameters; both wait here, the latter
            // until ViewModel_OnPropertyChanged sets the page up again.
            if (_bc != null)
                _bc.PropertyChanged -= ViewModel_OnPropertyChanged;
            // The cast yields null for any other context type, which leaves the page without a
            // subscription and skips the setup below.
            _bc = BindingContext as TimelineViewModel;
            if (_bc != null)
                _bc.PropertyChanged += ViewModel_OnPropertyChanged;
            if (_bc?.SessionModel == null)
                return;
            // Each call builds a new window context and resets the window to the session's first
            // 30 seconds.
            InitializeSynchronizationContext(_bc.SessionModel);
            // The mask limits are copied once here; later view model changes to them are not read
            // by this method.
            RateChartUpperMaskYValue = _bc.RateChartUpperMaskYValue;
            RateChartLowerMaskYValue = _bc.RateChartLowerMaskYValue;
            CompressionsChartLowerMaskYValue = _bc.CompressionsChartLowerMaskYValue;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with SetupDisplayMode(false) in OnDisappearing, so the display mode only
            // holds while this page is shown.
            XamarinHelper.SetupDisplayMode(true);
            // Hidden again when a page pushed over this one is popped.
            _statusBarService.HideStatusBar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            XamarinHelper.SetupDisplayMode(false);
            // Restores the status bar for the pages shown after this one.
            _statusBarService.ShowStatusBar();
        }

        protected override void OnContentSet()
        {
        }

        void SynchronisationContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SynchronisationContext.CenterTime) && previousCenterValue != SynchronisationContext.CenterTime)
            {
                // With origin T = SessionEndTime and a 120 s duration, a center before T+16 s pins
                // the window to T..T+30 s, and a center after T+105 s pins it to T+90..T+120 s;
                // centers in between pass unchanged.
                var shiftValue = TimeSpan.FromSeconds(HalfIntervalWindow);
                //if shifting from right
                if (SynchronisationContext.CenterTime < _bc.SessionModel.SessionEndTime.DateTime.AddSeconds(1) + shiftValue)
                {
                    // Here the pre-clamp center is recorded before Set moves the window, unlike
                    // the end branch below, which records the center after Set.
                    previousCenterValue = SynchronisationContext.CenterTime;
                    // Pins the window to [SessionEndTime, SessionEndTime + 30 s], the first 30
                    // seconds of the session.
                    SynchronisationContext.Set(_bc.SessionModel.SessionEndTime.DateTime, _bc.SessionModel.SessionEndTime.DateTime + TimeSpan.FromSeconds(IntervalWindow));

                    return;
                }

                // The session's end is taken as SessionEndTime plus DurationTime, so this fires
                // once the center is within 15 s of that end.
                if (SynchronisationContext.CenterTime > _bc.SessionModel.SessionEndTime.DateTime.AddMilliseconds(_bc.SessionModel.DurationTime.TotalMilliseconds) - shiftValue)
                {
                    // For T + 120 s this gives the window T+90 s..T+120 s, ending exactly at the
                    // session's end.
                    var newToValue = _bc.SessionModel.SessionEndTime.DateTime.AddMilliseconds(_bc.SessionModel.DurationTime.TotalMilliseconds);
                    SynchronisationContext.Set(newToValue - TimeSpan.FromSeconds(IntervalWindow), newToValue);
                    //set new value
                    previousCenterValue = SynchronisationContext.CenterTime;
                    return;
                }
            }
        }

        void InitializeSynchronizationContext(CprSession model)
        {
            // All later window math uses these two values, so they are set before the context is
            // built.
            IntervalWindow = 30.0;
            HalfIntervalWindow = IntervalWindow / 2;
            SynchronisationContext = new FixedCanvasSynchronisationContext();
            SynchronisationContext.Set(model.SessionEndTime.DateTime, (model.SessionEndTime + TimeSpan.FromSeconds(IntervalWindow)).DateTime);
            // The handler is attached after the first Set, so that initial placement is never
            // clamped.
            SynchronisationContext.PropertyChanged += SynchronisationContext_PropertyChanged;
        }

        void CompressionsChart_Touch(object sender, SKTouchEventArgs args)
        {
            // While details are shown, any touch only hides them; a second press is needed to show
            // details at a new point.
            if (CompressionDetailsContainer.IsVisible)
            {
                CompressionDetailsContainer.IsVisible = false;
                return;
            }

            currentPoint = args.Location;

            var action = args.ActionType;

            // Only a press redraws; other touch actions just update currentPoint.
            if (action == SKTouchAction.Pressed)
                ReDrawCompressionDetails();
        }

        void ReDrawCompressionDetails()
        {
            // The canvas size is in pixels and the view width in layout units, so the fraction
            // converts between them: X 540 on a 1080-pixel canvas gives 0.5, and on a
            // 360-unit-wide view the marker moves by 180.
            var percentage = currentPoint.X / CompressionsChart.CanvasSize.Width;
            CompressionDetailsView.TranslationX = percentage * CompressionsChart.Width;
            VerticalBoxView.TranslationX = percentage * CompressionsChart.Width;

            // The marker and line move even when there is no window yet; only the data lookup is
            // skipped.
            if (SynchronisationContext == null)
                return;

            // A fraction of 0.5 on a window starting at T+60 s gives T+75 s.
            var eventTime = SynchronisationContext.From + TimeSpan.FromSeconds(IntervalWindow * percentage);

            if (_bc?.SessionModel == null)
                return;
            // Compression StartTime values are compared as millisecond offsets from
            // SessionEndTime, on its clock time like the window (not through the phone's zone).
            var eventTimeInMs = eventTime - _bc.SessionModel.SessionEndTime.DateTime;

            // T+75 s becomes 75000 ms, and the first compression whose span
            // StartTime..StartTime+TimeToStop+TimeToPeak holds 75000 is chosen.
            var model = _bc.SessionModel.Compressions.FirstOrDefault(c => c.StartTime <= eventTimeInMs.TotalMilliseconds && c.StartTime + c.TimeToStop + c.TimeToPeak >= eventTimeInMs.TotalMilliseconds);
            // With no match the detail panel keeps its current visibility, which on the touch path
            // is hidden.
            if (model == null)
                return;

            // A new instance is built on each press so that the CompressionData setter always sees
            // a changed reference and raises its notification.
            CompressionData = new CompressionModel
            {
                CompressionRate = model.CompressionRate,
                HandPosition = model.HandPosition,
                IncompleteRelease = model.IncompleteRelease,
                MaxCompressionDepth = model.MaxCompressionDepth,
                PeakForce = model.PeakForce,
                ReleaseDepth = model.ReleaseDepth,
                ReleaseForce = model.ReleaseForce,
                StartTime = model.StartTime,
                TimeToPeak = model.TimeToPeak,
                TimeToStop = model.TimeToStop,
            };

            // CompressionData was just assigned a new object, so the panel is shown whenever this
            // line is reached.
            CompressionDetailsContainer.IsVisible = CompressionData != null;

            if (CompressionData != null)
            {
                // The offset is formatted as minutes and seconds: 75000 ms gives "01:15". Because
                // "mm" is the minute within an hour, offsets of an hour or more wrap around.
                Time = new DateTime(eventTimeInMs.Ticks).ToString("mm:ss");
                Depth = $"{CompressionData.MaxCompressionDepth}{_bc.Strings["mm"]}";
                Rate = $"{CompressionData.CompressionRate}/{_bc.Strings["ResultsView_Minutes"]}";
                PeakForce = $"{CompressionData.PeakForce}{_bc.Strings["kg"]}";
            }
            // Forces the details layout to measure again after the four texts change.
            StackLayoutDetails.ForceLayout();
        }
    }
}
