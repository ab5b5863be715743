/*
 * Turns a bound session type into its icon, loaded from an image embedded in this assembly.
 * Training gets the training picture, any other session type the clinical one, and a value that is
 * not a CprSessionType, null included, gives null.
 */
using System;
using System.Globalization;
using CPRMeter.Enums;
using Xamarin.Forms;

namespace CPRMeter.Converters
{
    /// <summary>
    /// Gives the icon of a session type (clinical or training).
    /// </summary>
    public class SessionTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CprSessionType type
                ? ImageSource.FromResource(type == CprSessionType.Training ? "CPRMeter.Assets.Images.training.png" : "CPRMeter.Assets.Images.clinical.png", typeof(SessionTypeToImageConverter).Assembly)
                : null;
        }

        /// <summary>
        /// One-way only: converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
