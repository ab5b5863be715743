using System.Collections.Generic;
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// A page's own top bar: items on the left, a centred title area and items on the right.
    /// </summary>
    public class NavigationBar : Grid
    {
        private readonly StackLayout _left = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
        private readonly StackLayout _central = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        private readonly StackLayout _right = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };

        public NavigationBar()
        {
            HeightRequest = 56;
            Padding = new Thickness(5, 0);
            BackgroundColor = Color.White;
            // The title spans the whole bar, so it stays centred whatever sits on either side.
            Children.Add(_central);
            Children.Add(_left);
            Children.Add(_right);
        }

        public IList<View> LeftToolbarItems => _left.Children;

        public IList<View> CentralToolBarItems => _central.Children;

        public IList<View> RightToolbarItems => _right.Children;
    }
}
