/*
 * Code-behind for a resource dictionary whose entries come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Components.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelStyle : ResourceDictionary
    {
        public LabelStyle()
        {
            // Loads the markup's entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
