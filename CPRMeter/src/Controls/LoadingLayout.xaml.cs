/*
 * Code-behind for a XAML-compiled content view whose whole layout comes from markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingLayout : ContentView
    {
        public LoadingLayout()
        {
            // Builds the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
