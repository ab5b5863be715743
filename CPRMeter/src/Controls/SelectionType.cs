/*
 * Kinds of selection control. Values are explicit and not in declaration order, so CheckBox is 2
 * and RadioButton is 3.
 */
using CPRMeter.Enums;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Controls
{
    public enum SelectionType
    {
        Button = 1,
        RadioButton = 3,
        CheckBox = 2,
        MultipleButton = 4,
        SingleCheckBox = 5,
        MultipleRadioButton = 6
    }
}
