/*
 * Seven caption and value rows in a card, each bound to one property of this view with no format
 * string. Only the compression count is an int; the other six values are strings shown exactly as
 * the caller formats them, units included. The three boolean properties keep their defaults and
 * are not read by any row built here.
 */
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// The compression statistics of a session: count, depth, rate, release and force.
    /// </summary>
    public class StatisticCompressionView : ContentView
    {
        /// <summary>
        /// With no format string the int shows as plain digits, so 30 displays as "30".
        /// </summary>
        public static readonly BindableProperty NumberOfCompressionsProperty = BindableProperty.Create(nameof(NumberOfCompressions), typeof(int), typeof(StatisticCompressionView), 0);
        /// <summary>
        /// A string the caller formats. With the null default, the label stays empty until a value
        /// is set.
        /// </summary>
        public static readonly BindableProperty CompressionGoodDepthProperty = BindableProperty.Create(nameof(CompressionGoodDepth), typeof(string), typeof(StatisticCompressionView));
        public static readonly BindableProperty CompressionMeanDepthProperty = BindableProperty.Create(nameof(CompressionMeanDepth), typeof(string), typeof(StatisticCompressionView));
        /// <summary>
        /// Also a caller-formatted string, so any percent sign must already be part of the value.
        /// </summary>
        public static readonly BindableProperty CompressionGoodRatePercentageProperty = BindableProperty.Create(nameof(CompressionGoodRatePercentage), typeof(string), typeof(StatisticCompressionView));
        public static readonly BindableProperty CompressionRateProperty = BindableProperty.Create(nameof(CompressionRate), typeof(string), typeof(StatisticCompressionView));
        public static readonly BindableProperty CompressionGoodReleaseProperty = BindableProperty.Create(nameof(CompressionGoodRelease), typeof(string), typeof(StatisticCompressionView));
        /// <summary>
        /// A string as well; a "kg" unit must come from the caller.
        /// </summary>
        public static readonly BindableProperty MeanForceKgProperty = BindableProperty.Create(nameof(MeanForceKg), typeof(string), typeof(StatisticCompressionView));
        /// <summary>
        /// Defaults to false and drives no row built here.
        /// </summary>
        public static readonly BindableProperty IsHandPositionEnableProperty = BindableProperty.Create(nameof(IsHandPositionEnable), typeof(bool), typeof(StatisticCompressionView), false);
        public static readonly BindableProperty IsHandPositionVisibleProperty = BindableProperty.Create(nameof(IsHandPositionVisible), typeof(bool), typeof(StatisticCompressionView), false);
        /// <summary>
        /// The only property with a true default; no row built here reads it.
        /// </summary>
        public static readonly BindableProperty MeanDepthBarVisibleProperty = BindableProperty.Create(nameof(MeanDepthBarVisible), typeof(bool), typeof(StatisticCompressionView), true);

        public StatisticCompressionView()
        {
            // The rows appear top to bottom in the order they are added here. To reorder them,
            // move the Create calls.
            Content = StatisticRow.Card(new StackLayout
            {
                Children =
                {
                    StatisticRow.Create(this, "compressions", nameof(NumberOfCompressions)),
                    StatisticRow.Create(this, "goodDepth", nameof(CompressionGoodDepth)),
                    StatisticRow.Create(this, "meanDepth", nameof(CompressionMeanDepth)),
                    StatisticRow.Create(this, "goodRate", nameof(CompressionGoodRatePercentage)),
                    StatisticRow.Create(this, "meanRate", nameof(CompressionRate)),
                    StatisticRow.Create(this, "goodRelease", nameof(CompressionGoodRelease)),
                    StatisticRow.Create(this, "meanForce", nameof(MeanForceKg))
                }
            });
        }

        /// <summary>
        /// The binding converts the int to text with its default formatting.
        /// </summary>
        public int NumberOfCompressions
        {
            get => (int)GetValue(NumberOfCompressionsProperty);
            set => SetValue(NumberOfCompressionsProperty, value);
        }

        /// <summary>
        /// The default is null, which leaves the good-depth row blank.
        /// </summary>
        public string CompressionGoodDepth
        {
            get => (string)GetValue(CompressionGoodDepthProperty);
            set => SetValue(CompressionGoodDepthProperty, value);
        }

        public string CompressionMeanDepth
        {
            get => (string)GetValue(CompressionMeanDepthProperty);
            set => SetValue(CompressionMeanDepthProperty, value);
        }

        public string CompressionGoodRatePercentage
        {
            get => (string)GetValue(CompressionGoodRatePercentageProperty);
            set => SetValue(CompressionGoodRatePercentageProperty, value);
        }

        /// <summary>
        /// Shown as given; any "/min" unit must be part of the string.
        /// </summary>
        public string CompressionRate
        {
            get => (string)GetValue(CompressionRateProperty);
            set => SetValue(CompressionRateProperty, value);
        }

        public string CompressionGoodRelease
        {
            get => (string)GetValue(CompressionGoodReleaseProperty);
            set => SetValue(CompressionGoodReleaseProperty, value);
        }

        public string MeanForceKg
        {
            get => (string)GetValue(MeanForceKgProperty);
            set => SetValue(MeanForceKgProperty, value);
        }

        /// <summary>
        /// A plain flag for outside bindings; setting it changes nothing in this view's own rows.
        /// </summary>
        public bool IsHandPositionEnable
        {
            get => (bool)GetValue(IsHandPositionEnableProperty);
            set => SetValue(IsHandPositionEnableProperty, value);
        }

        public bool IsHandPositionVisible
        {
            get => (bool)GetValue(IsHandPositionVisibleProperty);
            set => SetValue(IsHandPositionVisibleProperty, value);
        }

        /// <summary>
        /// Setting it to false has no effect on the rows built here.
        /// </summary>
        public bool MeanDepthBarVisible
        {
            get => (bool)GetValue(MeanDepthBarVisibleProperty);
            set => SetValue(MeanDepthBarVisibleProperty, value);
        }
    }
}
