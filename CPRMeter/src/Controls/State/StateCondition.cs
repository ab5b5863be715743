using Xamarin.Forms;

namespace CPRMeter.Controls.State
{
    /// <summary>
    /// One case of a StateContainer: its Content shows while the container's State equals Is.
    /// </summary>
    public class StateCondition : View
    {
        public object Is { get; set; }

        public View Content { get; set; }
    }
}
