using Xamarin.Forms;

namespace CPRMeter.Controls.SelectionCustomView
{
    /// <summary>
    /// A button standing for one option of a selection; Value is the option it stands for.
    /// </summary>
    public class SelectableButton : Button
    {
        public object Value { get; set; }
    }
}
