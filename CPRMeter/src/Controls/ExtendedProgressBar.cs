/*
 * Wraps a stock ProgressBar and exposes its progress, progress colour and background colour as
 * bindable properties. Each one is forwarded to the inner bar by a change callback, so any styling
 * goes through these properties rather than through the bar.
 */
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// A progress bar with its own bar colours; BarValue runs from 0 to 1.
    /// </summary>
    public class ExtendedProgressBar : ContentView
    {
        /// <summary>
        /// Forwarded unchanged to the bar's Progress; for example, 0.25 fills a quarter of the bar.
        /// </summary>
        public static readonly BindableProperty BarValueProperty = BindableProperty.Create(
            nameof(BarValue), typeof(double), typeof(ExtendedProgressBar), 0.0,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedProgressBar)bindable)._bar.Progress = (double)newValue);

        public static readonly BindableProperty ActiveBarColorProperty = BindableProperty.Create(
            nameof(ActiveBarColor), typeof(Color), typeof(ExtendedProgressBar), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedProgressBar)bindable)._bar.ProgressColor = (Color)newValue);

        /// <summary>
        /// Sets the inner bar's BackgroundColor, the track behind the filled part, not this view's
        /// background.
        /// </summary>
        public static readonly BindableProperty BackgroundBarColorProperty = BindableProperty.Create(
            nameof(BackgroundBarColor), typeof(Color), typeof(ExtendedProgressBar), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedProgressBar)bindable)._bar.BackgroundColor = (Color)newValue);

        /// <summary>
        /// The only child, created once; every callback writes into it.
        /// </summary>
        private readonly ProgressBar _bar = new ProgressBar();

        public ExtendedProgressBar()
        {
            Content = _bar;
        }

        public double BarValue
        {
            get => (double)GetValue(BarValueProperty);
            set => SetValue(BarValueProperty, value);
        }

        public Color ActiveBarColor
        {
            get => (Color)GetValue(ActiveBarColorProperty);
            set => SetValue(ActiveBarColorProperty, value);
        }

        public Color BackgroundBarColor
        {
            get => (Color)GetValue(BackgroundBarColorProperty);
            set => SetValue(BackgroundBarColorProperty, value);
        }
    }
}
