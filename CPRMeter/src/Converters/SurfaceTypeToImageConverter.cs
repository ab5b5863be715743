/*
 * Turns a bound surface type into its icon, loaded from an image embedded in this assembly. Soft
 * gets the soft-surface picture, any other surface type the firm one, and anything that is not a
 * SurfaceType, null included, gives null.
 */
using System;
using System.Globalization;
using CPRMeter.Enums;
using Xamarin.Forms;

namespace CPRMeter.Converters
{
    /// <summary>
    /// Gives the icon of a surface type (firm or soft).
    /// </summary>
    public class SurfaceTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SurfaceType type
                ? ImageSource.FromResource(type == SurfaceType.Soft ? "CPRMeter.Assets.Images.soft_surface.png" : "CPRMeter.Assets.Images.firm_surface.png", typeof(SurfaceTypeToImageConverter).Assembly)
                : null;
        }

        /// <summary>
        /// One-way only: converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
