using System;
using System.Globalization;
using Xamarin.Forms;

namespace CPRMeter.Converters
{
    /// <summary>
    /// Background of a session tile's duration tag: white on an imported (blue) tile, light blue
    /// on a white one.
    /// </summary>
    public class SelectableSessionTileBGTimeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isImported && isImported ? Color.White : Color.FromHex("#F1FBFE");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
