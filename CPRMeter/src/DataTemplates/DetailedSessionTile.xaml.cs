/*
 * Tile for one CPR session that reports taps to its host through events: an information tap sends
 * the tapped view's coordinates with the session, marks the session's popup as shown and saves it;
 * another tap raises the same event with null; a details tap sends the session itself.
 */
using System;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.ViewModels;
using DryIoc;
using I18NPortable;
using Prism.Ioc;
using Xamarin.Forms;

namespace CPRMeter.DataTemplates
{
    public partial class DetailedSessionTile
    {
        public II18N Strings { get; } = I18N.Current;

        public event EventHandler<Tuple<Coordinates, CprSession>> InformationTapped;
        public event EventHandler<CprSession> DetailsTapped;

        public DetailedSessionTile()
        {
            InitializeComponent();
        }

        private void Tap_OnTapped(object sender, EventArgs e)
        {
            // The tile's BindingContext must be a CprSession, or this cast throws.
            var session = (CprSession) this.BindingContext;

            var coordinates = XamarinHelper.GetViewCoordinates(sender as View);
            this.InformationTapped?.Invoke(this, new Tuple<Coordinates, CprSession>(coordinates, session));

            // The flag is set before the save so that it is stored with the session.
            session.IsBrokenDatePopupAlreadyShowed = true;

            var dataService = (DataService) App.AppContainer.Resolve(typeof(IDataService));
            dataService?.SaveSession(session);
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            this.InformationTapped?.Invoke(this, null); // should tell to hide the popup
        }

        private void Details_OnTapped(object sender, EventArgs e)
            => this.DetailsTapped?.Invoke(this, (CprSession) this.BindingContext);
    }
}
