using System;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages
{
    /// <summary>
    /// Home tab of MainPage: the meter search, the connected meter and the sessions stored on it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectPage : BaseContentView<ConnectViewModel>
    {
        public ConnectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tap on the tile itself (null arguments) starts its download; a tap on the broken date
        /// mark only marks it seen.
        /// </summary>
        private void SessionTile_OnInformationTapped(object sender, Tuple<Coordinates, CprSession> e)
        {
            if (e != null || !(BindingContext is ConnectViewModel viewModel))
                return;

            var session = (sender as BindableObject)?.BindingContext as CprSession;
            if (session != null && viewModel.DownloadSessionCommand.CanExecute(session))
                viewModel.DownloadSessionCommand.Execute(session);
        }
    }
}
