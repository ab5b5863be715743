using CPRMeter.DataModels;
using CPRMeter.DataModels.Enums;
using CPRMeter.DataModels.Exceptions;
using CPRMeter.Localization;
using CPRMeter.Models;
using CPRMeter.Services;
using I18NPortable;
using Zalrevel.Helpers;
using Prism.DryIoc;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System.Reactive;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Switch = Xamarin.Forms.Switch;
using TextAlignment = Xamarin.Forms.TextAlignment;


namespace CPRMeter.Pages.Popups
{
    public partial class SessionEditPopup : BaseDialogPage
    {
        /// <summary>
        /// The popup's layout comes from its markup; this code-behind only wires that markup up.
        /// </summary>
        public SessionEditPopup()
        {
            // Builds the controls declared in the markup; without it the popup shows nothing and
            // named elements stay null.
            InitializeComponent();
        }
    }
}
