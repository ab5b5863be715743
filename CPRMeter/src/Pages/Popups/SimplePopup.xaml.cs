/*
 * Dialog page class whose only behavior is loading its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CPRMeter.MarkupExtensions;

namespace CPRMeter.Pages.Popups {
	public partial class SimplePopup : BaseDialogPage {
		public SimplePopup () {
			this.InitializeComponent ();
		}
	}
}
