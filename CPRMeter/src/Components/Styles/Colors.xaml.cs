/*
 * Code-behind for a resource dictionary whose entries are loaded from its paired XAML markup.
 */
namespace CPRMeter.Components.Styles
{
    public partial class Colors : Xamarin.Forms.ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }
    }
}
