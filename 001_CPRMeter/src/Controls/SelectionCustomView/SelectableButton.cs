using Xamarin.Forms;

namespace CPRMeter.Controls.SelectionCustomView
{
    /// <summary>
    /// A button standing for one option of a selection; Value is the option it stands for and the
    /// button shows it as text.
    /// </summary>
    public class SelectableButton : Button
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(SelectableButton), false,
            propertyChanged: (bindable, oldValue, newValue) => ((SelectableButton)bindable).UpdateColors());

        private object _value;

        public SelectableButton()
        {
            UpdateColors();
        }

        public SelectableButton(object value) : this()
        {
            Value = value;
        }

        public object Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value))
                {
                    return;
                }
                _value = value;
                Text = value?.ToString();
                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        private void UpdateColors()
        {
            BackgroundColor = IsSelected ? Color.FromHex("#2E7FA1") : Color.White;
            TextColor = IsSelected ? Color.White : Color.FromHex("#2E7FA1");
        }
    }
}
