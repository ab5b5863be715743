/*
 * Renders the session timeline on a SkiaSharp canvas and keeps the bindable mask properties in
 * step with the chart's height. A change of the view model's SessionModel, or a resize of the
 * chart, recomputes the four mask values from the percent constants. The paint handler maps each
 * compression's start time to x through the SynchronisationContext window, and its rate and depth
 * to y through RateY and DepthY. The Earlier and Later buttons move that window by
 * HalfIntervalWindow and ask for a repaint. Each paint also rewrites WindowText with the shown
 * range and the session length.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CPRMeter.Constants;
using CPRMeter.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace CPRMeter.Pages
{
    /// <summary>
    /// Draws the session's compressions inside the SynchronisationContext window: the rate of each
    /// compression in the upper half of the canvas, its depth as a downward bar in the lower half,
    /// pauses shaded, the target bands placed at the mask values (percent of each half).
    /// </summary>
    public partial class TimelinePage
    {
        /// <summary>
        /// Top of the rate mask, set by UpdateMasks. This setter, like the other four, raises
        /// PropertyChanged only when the value really differs, so a resize to the same height
        /// causes no rebinding.
        /// </summary>
        private double _rateMaskTop;
        public double RateMaskTop
        {
            get => _rateMaskTop;
            set
            {
                if (_rateMaskTop == value)
                    return;
                _rateMaskTop = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Height of the rate band, truncated to whole units by the int cast in UpdateMasks.
        /// </summary>
        private int _rateMaskHeight;
        public int RateMaskHeight
        {
            get => _rateMaskHeight;
            set
            {
                if (_rateMaskHeight == value)
                    return;
                _rateMaskHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Top of the depth mask, measured from the top of the whole chart, so it already includes
        /// the upper half.
        /// </summary>
        private double _depthMaskTop;
        public double DepthMaskTop
        {
            get => _depthMaskTop;
            set
            {
                if (_depthMaskTop == value)
                    return;
                _depthMaskTop = value;
                OnPropertyChanged();
            }
        }

        private int _depthMaskHeight;
        public int DepthMaskHeight
        {
            get => _depthMaskHeight;
            set
            {
                if (_depthMaskHeight == value)
                    return;
                _depthMaskHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rewritten on every paint. The equality check keeps repaints of an unmoved window from
        /// raising PropertyChanged.
        /// </summary>
        private string _windowText;
        public string WindowText
        {
            get => _windowText;
            set
            {
                if (_windowText == value)
                    return;
                _windowText = value;
                OnPropertyChanged();
            }
        }

        private void ViewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new SessionModel matters here. Every other property change of the view model
            // is ignored.
            if (e.PropertyName == nameof(TimelineViewModel.SessionModel))
            {
                OnBindingContextChanged();
                UpdateMasks();
                CompressionsChart.InvalidateSurface();
            }
        }

        private void CompressionsChart_SizeChanged(object sender, EventArgs e)
        {
            UpdateMasks();
        }

        private void UpdateMasks()
        {
            // Each half of the chart is its own graph, so the mask percentages are taken of half
            // the height. Before the first layout the height is zero or negative, and the masks
            // are left untouched.
            var half = CompressionsChart.Height / 2;
            if (half <= 0)
                return;

            // The masks' border lines are 2 high and sit outside the band.
            RateMaskTop = half * RateChartLowerMaskYValue / 100 - 2;
            // For example, with half = 200 and mask values of 20 and 60 percent: top = 200 * 20 /
            // 100 - 2 = 38 and height = (int)(200 * 40 / 100) = 80.
            RateMaskHeight = (int)(half * (RateChartUpperMaskYValue - RateChartLowerMaskYValue) / 100);
            // Offset by half so the mask lands in the lower graph. Its band runs from
            // CompressionsChartLowerMaskYValue to UpperCompressionsChart percent of that half.
            DepthMaskTop = half + half * CompressionsChartLowerMaskYValue / 100 - 2;
            DepthMaskHeight = (int)(half * (AppConstants.Timeline.UpperCompressionsChart - CompressionsChartLowerMaskYValue) / 100);
        }

        private void EarlierButton_OnClicked(object sender, EventArgs e)
        {
            // A negative shift moves the window towards the session start.
            ShiftWindow(-HalfIntervalWindow);
        }

        private void LaterButton_OnClicked(object sender, EventArgs e)
        {
            ShiftWindow(HalfIntervalWindow);
        }

        /// <summary>
        /// Moves the window by half its width; SynchronisationContext_PropertyChanged keeps it
        /// inside the session. A session shorter than the window fits in it and does not move.
        /// </summary>
        private void ShiftWindow(double seconds)
        {
            // Nothing to do without a window or a session. Nothing is done either when the session
            // is no longer than IntervalWindow, because then all of it is already shown.
            if (SynchronisationContext == null || _bc?.SessionModel == null || _bc.SessionModel.DurationTime.TotalSeconds <= IntervalWindow)
                return;

            CompressionDetailsContainer.IsVisible = false;
            var shift = TimeSpan.FromSeconds(seconds);
            // Both ends move by the same amount, so the window keeps its width.
            SynchronisationContext.Set(SynchronisationContext.From + shift, SynchronisationContext.To + shift);
            CompressionsChart.InvalidateSurface();
        }

        /// <summary>
        /// Rate to a height in the upper half: the upper rate limit at RateChartLowerMaskYValue
        /// percent, the lower limit at RateChartUpperMaskYValue percent.
        /// </summary>
        private float RateY(double rate, float half)
        {
            // A rate equal to the upper limit gives RateChartLowerMaskYValue, so faster rates sit
            // nearer the top. For example, with limits of 100 and 120 and masks at 20 and 60
            // percent, a rate of 110 gives 20 + 10 * 40 / 20 = 40 percent.
            var percent = RateChartLowerMaskYValue + (AppConstants.RateLimitUpperValueConst - rate)
                * (RateChartUpperMaskYValue - RateChartLowerMaskYValue) / (AppConstants.RateLimitUpperValueConst - AppConstants.RateLimitLowerValueConst);
            // Clamped to 2 to 98 percent. Rates far outside the limits still draw as dots at the
            // edge of the upper half instead of leaving it.
            return (float)(half * Math.Min(98, Math.Max(2, percent)) / 100);
        }

        /// <summary>
        /// Depth to a height in the lower half: the lower depth limit at
        /// CompressionsChartLowerMaskYValue percent, the upper one at UpperCompressionsChart percent.
        /// </summary>
        private float DepthY(double depth, float half)
        {
            // Deeper compressions give a larger percent, so their bars reach further down. For
            // example, with limits of 50 and 60 and masks at 20 and 60 percent, a depth of 55
            // gives 20 + 5 * 40 / 10 = 40 percent.
            var percent = CompressionsChartLowerMaskYValue + (depth - AppConstants.CompressionLowerLimit)
                * (AppConstants.Timeline.UpperCompressionsChart - CompressionsChartLowerMaskYValue) / (AppConstants.CompressionUpperLimit - AppConstants.CompressionLowerLimit);
            // Clamped to 0 to 100 percent and offset by half, so a bar never leaves the lower
            // half.
            return (float)(half + half * Math.Min(100, Math.Max(0, percent)) / 100);
        }

        private void CompressionsChart_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            // Cleared on every paint, so an empty white chart shows when there is no session or
            // window.
            canvas.Clear(SKColors.White);

            var session = _bc?.SessionModel;
            if (session == null || SynchronisationContext == null)
                return;

            float width = e.Info.Width;
            float half = e.Info.Height / 2f;
            // Compression and pause times are milliseconds from this point, and the axis marks
            // count seconds from it.
            var start = session.SessionEndTime.DateTime;
            var from = SynchronisationContext.From;
            var window = (SynchronisationContext.To - from).TotalMilliseconds;
            // Takes the offset of the time from the window's From, as a fraction of the window
            // length, times the width. Times before From give negative x, and times after To give
            // x beyond width. Example: in a 20 000 ms window on a canvas 1000 wide, a point 5 000
            // ms after From maps to 250.
            float X(double msFromStart) => (float)((start.AddMilliseconds(msFromStart) - from).TotalMilliseconds / window * width);

            // e.Info is in pixels, so strokes and text grow with canvas heights above 300 and
            // never shrink below scale 1.
            var scale = Math.Max(1f, e.Info.Height / 300f);
            using (var background = new SKPaint { Color = SKColors.White })
            using (var band = new SKPaint { Color = new SKColor(0xE3, 0xF4, 0xE6) })
            using (var pause = new SKPaint { Color = new SKColor(0xEE, 0xEE, 0xEE) })
            using (var axis = new SKPaint { Color = SKColors.Gray, StrokeWidth = scale, IsAntialias = true })
            using (var text = new SKPaint { Color = SKColors.DimGray, TextSize = 11 * scale, IsAntialias = true })
            using (var good = new SKPaint { Color = new SKColor(0x2E, 0x9E, 0x4F), StrokeWidth = 3 * scale, IsAntialias = true })
            using (var bad = new SKPaint { Color = new SKColor(0xF0, 0x8A, 0x24), StrokeWidth = 3 * scale, IsAntialias = true })
            {
                // Pauses are drawn first, so the bands, axis and compressions paint over their
                // grey. A pause only partly inside the window is cut off at the canvas edge.
                foreach (var p in session.Pauses ?? Enumerable.Empty<Models.CompressionInactivity>())
                {
                    canvas.DrawRect(SKRect.Create(X(p.StartTime), 0, X(p.StartTime + p.InactivityDuration) - X(p.StartTime), e.Info.Height), pause);
                }

                // RateY puts higher rates nearer the top, so the upper-limit y is the band's top
                // edge and the lower-limit y is its bottom edge.
                canvas.DrawRect(new SKRect(0, RateY(AppConstants.RateLimitUpperValueConst, half), width, RateY(AppConstants.RateLimitLowerValueConst, half)), band);
                canvas.DrawRect(new SKRect(0, DepthY(AppConstants.CompressionLowerLimit, half), width, DepthY(AppConstants.CompressionUpperLimit, half)), band);
                canvas.DrawLine(0, half, width, half, axis);

                foreach (var c in session.Compressions ?? Enumerable.Empty<Models.Events.CompressionEventModel>())
                {
                    var x = X(c.StartTime);
                    // Compressions outside the window are skipped, whereas pauses are drawn
                    // regardless.
                    if (x < 0 || x > width)
                        continue;

                    var rateGood = c.CompressionRate >= AppConstants.RateLimitLowerValueConst && c.CompressionRate <= AppConstants.RateLimitUpperValueConst;
                    // A dot counts as good only when the rate lies within both limits, inclusive.
                    canvas.DrawCircle(x, RateY(c.CompressionRate, half), 3 * scale, rateGood ? good : bad);

                    var depthGood = c.MaxCompressionDepth >= AppConstants.CompressionLowerLimit && c.MaxCompressionDepth <= AppConstants.CompressionUpperLimit;
                    // The bar runs from the middle axis down to the depth. It is good only when
                    // the depth is within its limits and the release was complete.
                    canvas.DrawLine(x, half, x, DepthY(c.MaxCompressionDepth, half), depthGood && !c.IncompleteRelease ? good : bad);
                }

                // The captions sit on a white ground in the top right corner of each half.
                var rateCaption = $"{Strings("timelineRate")} ({AppConstants.RateLimitLowerValueConst}-{AppConstants.RateLimitUpperValueConst}/{Strings("ResultsView_Minutes")})";
                var depthCaption = $"{Strings("timelineDepth")} ({AppConstants.CompressionLowerLimit}-{AppConstants.CompressionUpperLimit} {Strings("mm")})";
                // The rate caption sits at the top of the upper half and the depth caption at the
                // top of the lower half.
                foreach (var (caption, top) in new[] { (rateCaption, 0f), (depthCaption, half) })
                {
                    var captionWidth = text.MeasureText(caption);
                    // The white rectangle extends 4 * scale past the text on each side, so bands
                    // and dots do not show through the caption.
                    canvas.DrawRect(SKRect.Create(width - captionWidth - 8 * scale, top + 1, captionWidth + 8 * scale, text.TextSize + 6), background);
                    canvas.DrawText(caption, width - captionWidth - 4 * scale, top + text.TextSize + 2, text);
                }

                // A mark every five seconds, labelled with the time since the session started.
                var firstMark = Math.Ceiling((from - start).TotalSeconds / 5) * 5;
                for (var second = firstMark; start.AddSeconds(second) <= SynchronisationContext.To; second += 5)
                {
                    var x = X(second * 1000);
                    // A tick 6 * scale high at the bottom edge, with its label just to the right
                    // and above it.
                    canvas.DrawLine(x, e.Info.Height - 6 * scale, x, e.Info.Height, axis);
                    canvas.DrawText(TimeSpan.FromSeconds(second).ToString(@"mm\:ss", CultureInfo.InvariantCulture), x + 2, e.Info.Height - 8 * scale, text);
                }
            }

            WindowText = $"{(from - start).ToString(@"mm\:ss", CultureInfo.InvariantCulture)} - {(SynchronisationContext.To - start).ToString(@"mm\:ss", CultureInfo.InvariantCulture)} / {session.DurationTime.ToString(@"mm\:ss", CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Looks up a localised text through the binding context. Without one it yields null, which
        /// the interpolated captions render as empty.
        /// </summary>
        private string Strings(string key) => _bc?.Strings[key];
    }
}
