// Stand-in for Sharpnado.Tabs 2.x (not served here): TabHostView, TabItem, BottomTabItem and ViewSwitcher as plain
// Forms views (team contract). The tab items are the TabHostView's children, one column each; the screen lists them
// as controls and a tap on one sets SelectedIndex. A ViewSwitcher shows only its child at SelectedIndex.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class SelectedPositionChangedEventArgs : EventArgs
    {
        public object SelectedPosition { get; set; }
    }

    public class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabItem), Color.Default);

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
    }

    public class BottomTabItem : TabItem
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(BottomTabItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomTabItem)bindable)._label.Text = (string)newValue);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomTabItem)bindable)._icon.Source = (ImageSource)newValue);
        public static readonly BindableProperty UnselectedLabelColorProperty = BindableProperty.Create(nameof(UnselectedLabelColor), typeof(Color), typeof(BottomTabItem), Color.Default);
        public static readonly BindableProperty UnselectedIconColorProperty = BindableProperty.Create(nameof(UnselectedIconColor), typeof(Color), typeof(BottomTabItem), Color.Default);
        public static readonly BindableProperty LabelSizeProperty = BindableProperty.Create(nameof(LabelSize), typeof(double), typeof(BottomTabItem), 12d,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomTabItem)bindable)._label.FontSize = (double)newValue);
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(BottomTabItem), 30d,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomTabItem)bindable)._icon.HeightRequest = (double)newValue);

        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 12 };
        private readonly Image _icon = new Image { HeightRequest = 30 };

        public BottomTabItem()
        {
            Content = new StackLayout { Spacing = 2, Children = { _icon, _label } };
        }

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Color UnselectedLabelColor { get => (Color)GetValue(UnselectedLabelColorProperty); set => SetValue(UnselectedLabelColorProperty, value); }
        public Color UnselectedIconColor { get => (Color)GetValue(UnselectedIconColorProperty); set => SetValue(UnselectedIconColorProperty, value); }
        public double LabelSize { get => (double)GetValue(LabelSizeProperty); set => SetValue(LabelSizeProperty, value); }
        public double IconSize { get => (double)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
    }

    public class TabHostView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TabHostView)bindable).OnSelectedIndexChanged());

        public TabHostView()
        {
            ColumnSpacing = 0;
        }

        public event EventHandler<SelectedPositionChangedEventArgs> SelectedTabIndexChanged;

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ArrangeTabs();
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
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
                tabs[i].IsSelected = i == SelectedIndex;
            }
        }

        private void OnSelectedIndexChanged()
        {
            var tabs = Children.OfType<TabItem>().ToList();
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].IsSelected = i == SelectedIndex;
            }
            SelectedTabIndexChanged?.Invoke(this, new SelectedPositionChangedEventArgs { SelectedPosition = SelectedIndex });
        }
    }

    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).Show());

        public static readonly BindableProperty AnimateProperty = BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ViewSwitcher), false);

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public bool Animate { get => (bool)GetValue(AnimateProperty); set => SetValue(AnimateProperty, value); }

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
