/*
 * Code-behind for a popup page built on BaseDialogPage, with its layout defined in XAML.
 */
using CPRMeter.Controls;
using CPRMeter.MarkupExtensions;
using CPRMeter.ViewModels.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
namespace CPRMeter.Pages.Popups
{
	public partial class UpdateNewAppVersionPopup : BaseDialogPage
	{
		public UpdateNewAppVersionPopup ()
		{
			// Builds the XAML-declared controls; named elements stay null until this call runs.
			InitializeComponent ();
		}
	}
}
