/*
 * Code-behind for a Xamarin.Forms resource dictionary whose XAML is compiled and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Components.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonStyle
        : ResourceDictionary
    {
        public ButtonStyle()
        {
            // Without this call the dictionary holds none of its XAML-defined resources.
            InitializeComponent();
        }
    }
}
