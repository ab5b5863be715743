/*
 * Code-behind for a resource dictionary that loads its entries from its paired XAML when
 * constructed.
 */
namespace CPRMeter.Components.Styles
{
    public partial class ContentViewStyle : Xamarin.Forms.ResourceDictionary
    {
        public ContentViewStyle()
        {
            InitializeComponent();
        }
    }
}
