using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CPRMeter.Controls.State
{
    /// <summary>
    /// Shows the Content of the first condition whose Is matches State; an enum state matches
    /// by its name, as XAML gives Is as text. No match shows nothing.
    /// </summary>
    [ContentProperty(nameof(Conditions))]
    public class StateContainer : ContentView
    {
        public static readonly BindableProperty StateProperty = BindableProperty.Create(
            nameof(State), typeof(object), typeof(StateContainer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((StateContainer)bindable).ChooseContent());

        public List<StateCondition> Conditions { get; } = new List<StateCondition>();

        public object State
        {
            get => GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        private void ChooseContent()
        {
            var state = State?.ToString();
            Content = Conditions.FirstOrDefault(c => c.Is?.ToString() == state)?.Content;
        }
    }
}
