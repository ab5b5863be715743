// Stand-in for Sharpnado.Tabs 2.x (not served here): TabHostView, TabItem, BottomTabItem and ViewSwitcher as plain
// Forms views (team contract). The tab items are the TabHostView's children, one column each; the screen lists them
// as controls and a tap on one sets SelectedIndex. A ViewSwitcher shows only its child at SelectedIndex.
using System.Linq;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class TabItem : ContentView
    {
    }

    public class BottomTabItem : TabItem
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(BottomTabItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomTabItem)bindable)._label.Text = (string)newValue);

        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 12 };

        public BottomTabItem()
        {
            Content = new StackLayout { Spacing = 2, Children = { _label } };
        }

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }

    public class TabHostView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay);

        public TabHostView()
        {
            ColumnSpacing = 0;
        }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ArrangeTabs();
        }

        /// <summary>One equal column per tab, in the order the tabs were added.</summary>
        private void ArrangeTabs()
        {
            var tabs = Children.OfType<TabItem>().ToList();
            ColumnDefinitions.Clear();
            for (int i = 0; i < tabs.Count; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                SetColumn(tabs[i], i);
            }
        }
    }

    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).Show());

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            Show();
        }

        private void Show()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].IsVisible = i == SelectedIndex;
            }
        }
    }
}
