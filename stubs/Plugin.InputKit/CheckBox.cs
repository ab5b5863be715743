// Stand-in for Plugin.InputKit 3.x (not served here): the CheckBox the session tile uses, as a plain Forms layout
// with the bindable properties the XAML sets. A tap toggles IsChecked; every change of IsChecked executes
// CheckChangedCommand with CommandParameter (or IsChecked when there is none), as InputKit 3 does.
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public enum CheckType
        {
            Box,
            Material
        }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CheckBox)bindable).OnCheckChanged());
        /// <summary>
        /// Color, IconColor, Type, BoxSizeRequest and CornerRadius are only stored in this stub,
        /// and nothing in the layout reads them. InputKit draws its box from these values.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Accent);
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(CheckBox), Color.Default);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);
        public static readonly BindableProperty BoxSizeRequestProperty = BindableProperty.Create(nameof(BoxSizeRequest), typeof(double), typeof(CheckBox), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(CheckBox), 0f);
        public static readonly BindableProperty CheckChangedCommandProperty = BindableProperty.Create(nameof(CheckChangedCommand), typeof(ICommand), typeof(CheckBox));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CheckBox));

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked, () => IsEnabled) });
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public double BoxSizeRequest { get => (double)GetValue(BoxSizeRequestProperty); set => SetValue(BoxSizeRequestProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ICommand CheckChangedCommand { get => (ICommand)GetValue(CheckChangedCommandProperty); set => SetValue(CheckChangedCommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        private void OnCheckChanged()
        {
            var parameter = CommandParameter ?? IsChecked;
            if (CheckChangedCommand?.CanExecute(parameter) == true)
            {
                CheckChangedCommand.Execute(parameter);
            }
        }
    }
}
