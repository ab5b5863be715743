/*
 * A card of five caption and value rows. Each value label is bound back to one of this view's own
 * properties with a format string, so setting a property updates its row through the binding; none
 * of these properties has a change callback. Score and IsDataAvailable are stored like the others,
 * but no row built here reads them.
 */
using System;
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// The chest compression fraction of a session with its compression, pause and session
    /// times.
    /// </summary>
    public class StatisticChestCompressionFractionView : ContentView
    {
        /// <summary>
        /// An int shown with "{0} %", so 85 displays as "85 %".
        /// </summary>
        public static readonly BindableProperty CompressionFractionPercentProperty = BindableProperty.Create(nameof(CompressionFractionPercent), typeof(int), typeof(StatisticChestCompressionFractionView), 0);
        /// <summary>
        /// The "{0:mm}:{0:ss}" format prints the minutes and seconds components of the TimeSpan. 90
        /// s shows "01:30", while 3,725 s (1 h 2 min 5 s) shows "02:05", because hours are not
        /// printed.
        /// </summary>
        public static readonly BindableProperty CompressionTimeProperty = BindableProperty.Create(nameof(CompressionTime), typeof(TimeSpan), typeof(StatisticChestCompressionFractionView), TimeSpan.Zero);
        public static readonly BindableProperty PauseTimeProperty = BindableProperty.Create(nameof(PauseTime), typeof(TimeSpan), typeof(StatisticChestCompressionFractionView), TimeSpan.Zero);
        public static readonly BindableProperty SessionTimeProperty = BindableProperty.Create(nameof(SessionTime), typeof(TimeSpan), typeof(StatisticChestCompressionFractionView), TimeSpan.Zero);
        /// <summary>
        /// Shown with "{0} s", so 12 displays as "12 s".
        /// </summary>
        public static readonly BindableProperty LongestPauseDurationProperty = BindableProperty.Create(nameof(LongestPauseDuration), typeof(int), typeof(StatisticChestCompressionFractionView), 0);
        public static readonly BindableProperty ScoreProperty = BindableProperty.Create(nameof(Score), typeof(int), typeof(StatisticChestCompressionFractionView), 0);
        public static readonly BindableProperty IsDataAvailableProperty = BindableProperty.Create(nameof(IsDataAvailable), typeof(bool), typeof(StatisticChestCompressionFractionView), false);

        public StatisticChestCompressionFractionView()
        {
            // The rows use this view as the explicit binding source, so they update without
            // depending on the BindingContext the page gives the view.
            Content = StatisticRow.Card(new StackLayout
            {
                Children =
                {
                    StatisticRow.Create(this, "compressionFraction", nameof(CompressionFractionPercent), "{0} %"),
                    StatisticRow.Create(this, "compressionTime", nameof(CompressionTime), "{0:mm}:{0:ss}"),
                    StatisticRow.Create(this, "pauseTime", nameof(PauseTime), "{0:mm}:{0:ss}"),
                    StatisticRow.Create(this, "sessionTime", nameof(SessionTime), "{0:mm}:{0:ss}"),
                    StatisticRow.Create(this, "longestPause", nameof(LongestPauseDuration), "{0} s")
                }
            });
        }

        /// <summary>
        /// Kept as a whole number; the caller rounds it before setting it.
        /// </summary>
        public int CompressionFractionPercent
        {
            get => (int)GetValue(CompressionFractionPercentProperty);
            set => SetValue(CompressionFractionPercentProperty, value);
        }

        /// <summary>
        /// Its row uses the minutes-and-seconds format, so spans of an hour or more lose their hour
        /// part on screen.
        /// </summary>
        public TimeSpan CompressionTime
        {
            get => (TimeSpan)GetValue(CompressionTimeProperty);
            set => SetValue(CompressionTimeProperty, value);
        }

        public TimeSpan PauseTime
        {
            get => (TimeSpan)GetValue(PauseTimeProperty);
            set => SetValue(PauseTimeProperty, value);
        }

        public TimeSpan SessionTime
        {
            get => (TimeSpan)GetValue(SessionTimeProperty);
            set => SetValue(SessionTimeProperty, value);
        }

        /// <summary>
        /// In whole seconds.
        /// </summary>
        public int LongestPauseDuration
        {
            get => (int)GetValue(LongestPauseDurationProperty);
            set => SetValue(LongestPauseDurationProperty, value);
        }

        /// <summary>
        /// The default is 0 and no row built here displays it.
        /// </summary>
        public int Score
        {
            get => (int)GetValue(ScoreProperty);
            set => SetValue(ScoreProperty, value);
        }

        /// <summary>
        /// Defaults to false. No row built here reads it, so it only holds a value that bindings
        /// from outside can use.
        /// </summary>
        public bool IsDataAvailable
        {
            get => (bool)GetValue(IsDataAvailableProperty);
            set => SetValue(IsDataAvailableProperty, value);
        }
    }
}
