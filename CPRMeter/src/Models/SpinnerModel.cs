/*
 * Spinner item with a title and an optional icon type, tied either to an enum value or to a locale
 * code. Which one is set depends on the constructor used, and the other stays null.
 */
using System;
using CPRMeter.Enums;

namespace CPRMeter.Models
{
    public class SpinnerModel
    {
        public SpinnerModel(string title, Enum enumValue, SpinnerItemType iconType = SpinnerItemType.None)
        {
            Title = title;
            IconType = iconType;
            EnumValue = enumValue;
        }

        public SpinnerModel(string title, string locale, SpinnerItemType iconType = SpinnerItemType.None)
        {
            Title = title;
            Locale = locale;
            IconType = iconType;
        }

        public string Title { get; set; }

        public string Locale { get; set; }

        public SpinnerItemType IconType { get; set; }

        public Enum EnumValue { get; set; }

        /// <summary>
        /// Returning Title lets controls that display items through ToString show the item's text.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
