/*
 * Dialog page base that loads its XAML and inherits BasePage's safe-area and navigation-bar
 * handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages
{
    public partial class BaseDialogPage : BasePage
    {
        public BaseDialogPage()
        {
            InitializeComponent();
        }
    }
}
