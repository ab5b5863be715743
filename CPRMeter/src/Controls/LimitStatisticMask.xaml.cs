/*
 * Provides a reusable view that shows an upper and a lower limit, each as a value and a label,
 * bound from outside. Each bindable property has a change callback that copies the new value into
 * a named element from the XAML and, for the four text properties, then passes the control to
 * UpdateHelpTexts. The CLR wrappers only forward to GetValue/SetValue, so the callbacks are the
 * single place where changes reach the UI.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LimitStatisticMask : ContentView
    {
        /// <summary>
        /// Bindings and XAML write this property through SetValue, not the setter below, so any
        /// reaction to a new value belongs in this callback. It runs only when the value really
        /// changes, so the empty default never reaches UpperValueSpan by itself.
        /// </summary>
        public static readonly BindableProperty UpperValueProperty = BindableProperty
            .Create(
                nameof(UpperValue),
                typeof(string),
                typeof(LimitStatisticMask),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (s, o, n) => {
                    (s as LimitStatisticMask).UpperValueSpan.Text = n?.ToString();

                    UpdateHelpTexts(s as LimitStatisticMask);
                });

        public string UpperValue
        {
            get => (string)GetValue(UpperValueProperty);
            set
            {
                // An equal value returns early, so neither the change callback nor the extra
                // notification runs.
                if (Equals(UpperValue, value)) return;

                SetValue(UpperValueProperty, value);
                // SetValue already raises PropertyChanged for a changed value, so listeners may
                // see this name twice per set.
                OnPropertyChanged(nameof(UpperValue));
            }
        }

        public static readonly BindableProperty UpperLabelProperty = BindableProperty
        .Create(
            nameof(UpperLabel),
            typeof(string),
            typeof(LimitStatisticMask),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (s, o, n) => {
                (s as LimitStatisticMask).UpperLabelSpan.Text = n?.ToString();

                // Runs after the span is updated, so UpdateHelpTexts sees the new upper label both
                // in the property and on screen.
                UpdateHelpTexts(s as LimitStatisticMask);
            });

        public string UpperLabel
        {
            get => (string)GetValue(UpperLabelProperty);
            set
            {
                if (Equals(UpperLabel, value)) return;

                SetValue(UpperLabelProperty, value);
                OnPropertyChanged(nameof(UpperLabel));
            }
        }

        public static readonly BindableProperty LowerValueProperty = BindableProperty
        .Create(
            nameof(LowerValue),
            typeof(string),
            typeof(LimitStatisticMask),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (s, o, n) => {
                (s as LimitStatisticMask).LowerValueSpan.Text = n?.ToString();

                // Lower text changes go through the same UpdateHelpTexts call as the upper ones,
                // so both pairs share one refresh point.
                UpdateHelpTexts(s as LimitStatisticMask);
            });

        public string LowerValue
        {
            get => (string)GetValue(LowerValueProperty);
            set
            {
                if (Equals(LowerValue, value)) return;

                SetValue(LowerValueProperty, value);
                OnPropertyChanged(nameof(LowerValue));
            }
        }

        public static readonly BindableProperty LowerLabelProperty = BindableProperty
        .Create(
            nameof(LowerLabel),
            typeof(string),
            typeof(LimitStatisticMask),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (s, o, n) => {
                (s as LimitStatisticMask).LowerLabelSpan.Text = n?.ToString();

                UpdateHelpTexts(s as LimitStatisticMask);
            });

        public string LowerLabel
        {
            get => (string)GetValue(LowerLabelProperty);
            set
            {
                if (Equals(LowerLabel, value)) return;

                SetValue(LowerLabelProperty, value);
                OnPropertyChanged(nameof(LowerLabel));
            }
        }

        /// <summary>
        /// The default of true is not pushed to the labels, so they keep their XAML visibility
        /// until this property is set to a different value.
        /// </summary>
        public static readonly BindableProperty IsVisibleLabelsProperty = BindableProperty
        .Create(
            nameof(IsVisibleLabels),
            typeof(bool),
            typeof(LimitStatisticMask),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (s, o, n) =>
            {
                (s as LimitStatisticMask).UpperLimitLabel.IsVisible = (bool)n;
                (s as LimitStatisticMask).LowerLimitLabel.IsVisible = (bool)n;
            });

        public bool IsVisibleLabels
        {
            get => (bool)GetValue(IsVisibleLabelsProperty);
            set
            {
                if (IsVisibleLabels == value) return;

                SetValue(IsVisibleLabelsProperty, value);
                OnPropertyChanged(nameof(IsVisibleLabels));
            }
        }

        /// <summary>
        /// As with the other properties, the default of 40 does not run the callback, so
        /// StackContainer keeps its XAML height until a different value is set.
        /// </summary>
        public static readonly BindableProperty StackHeightRequestProperty = BindableProperty
        .Create(
            nameof(StackHeightRequest),
            typeof(int),
            typeof(LimitStatisticMask),
            defaultValue: 40,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (s, o, n) =>
            {
                (s as LimitStatisticMask).StackContainer.HeightRequest = (int)n;
            });

        public int StackHeightRequest
        {
            get => (int)GetValue(StackHeightRequestProperty);
            set
            {
                if (StackHeightRequest == value) return;

                SetValue(StackHeightRequestProperty, value);
                OnPropertyChanged(nameof(StackHeightRequest));
            }
        }

        public LimitStatisticMask()
        {
            // Creates UpperValueSpan, StackContainer and the other named elements from the XAML;
            // the callbacks dereference them, so it must run before any property is set.
            InitializeComponent();
        }

        /// <summary>
        /// Static so the property callbacks, which are static lambdas, can call it with the control
        /// that changed.
        /// </summary>
        public static void UpdateHelpTexts(LimitStatisticMask view)
        {
        }
    }
}
