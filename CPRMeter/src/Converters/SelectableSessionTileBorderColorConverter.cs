using System;
using System.Globalization;
using Xamarin.Forms;

namespace CPRMeter.Converters
{
    /// <summary>
    /// Border of a session tile: blue once the session is imported, light grey before.
    /// </summary>
    public class SelectableSessionTileBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isImported && isImported ? Color.FromHex("#2E7FA1") : Color.FromHex("#E5E5E5");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
