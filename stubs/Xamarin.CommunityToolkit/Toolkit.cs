// Stand-in for Xamarin.CommunityToolkit 1.x (not served here): InvertedBoolConverter, XCT.Init, and a type that keeps
// the Extensions namespace the app imports (nothing in it is called).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        private static object Invert(object value) =>
            value is bool flag ? !flag : throw new ArgumentException("Value is not a valid boolean", nameof(value));
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Only keeps the toolkit from being linked away; nothing to set up here.</summary>
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigableElementExtensions
    {
    }
}
