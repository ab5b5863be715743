using System;
using System.Collections;
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// A drop-down whose list is drawn by the platform renderer: a tap raises ViewTapped, and the
    /// renderer sets SelectedItem to the item the user picks from ItemsSource.
    /// </summary>
    public class DropDownView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IList), typeof(DropDownView));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(DropDownView), null, BindingMode.TwoWay);

        public event EventHandler ViewTapped;

        public DropDownView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => ViewTapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }
}
