using System;
using System.Linq;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages
{
    /// <summary>
    /// The sessions tab. The main page hosts it and gives it a SessionsViewModel as BindingContext.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsPage : BaseContentView<SessionsViewModel>
    {
        public SessionsPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
#if DEBUG
            // The import of the session the app ships is a debugging aid.
            if (BindingContext is SessionsViewModel viewModel)
            {
                viewModel.IsImportSessionVisible = true;
            }
#endif
        }

        /// <summary>
        /// A tap on a tile opens its details, or while selecting, ticks or unticks it.
        /// </summary>
        private void Tile_OnDetailsTapped(object sender, CprSession session)
        {
            if (!(BindingContext is SessionsViewModel viewModel) || session == null)
            {
                return;
            }

            if (viewModel.IsInSelectionMode)
            {
                session.IsSelected = !session.IsSelected;
                return;
            }

            viewModel.GoToSessionDetailsCommand.Execute(session);
        }

        /// <summary>
        /// Choosing a row does what a tap on its tile does; the row does not stay chosen.
        /// </summary>
        private void Sessions_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.CurrentSelection.FirstOrDefault() is CprSession session))
            {
                return;
            }

            ((CollectionView)sender).SelectedItem = null;
            Tile_OnDetailsTapped(sender, session);
        }

        /// <summary>
        /// The warning icon of a session whose date the meter lost: tells between which sessions it
        /// was recorded. A null argument only asks to hide the message, which an alert does not need.
        /// </summary>
        private async void Tile_OnInformationTapped(object sender, Tuple<Coordinates, CprSession> information)
        {
            if (information?.Item2 == null || !(BindingContext is SessionsViewModel viewModel) || Application.Current?.MainPage == null)
            {
                return;
            }

            var session = information.Item2;
            var after = string.IsNullOrEmpty(session.PreviousGoodSessionName) ? null : session.PreviousGoodSessionName;
            var before = string.IsNullOrEmpty(session.MostRecentGoodSessionName) ? null : session.MostRecentGoodSessionName;
            var description = after != null && before != null ? string.Format(viewModel.Strings["brokenDateDescription"], after, before)
                : after != null ? string.Format(viewModel.Strings["brokenDateAfterDescription"], after)
                : before != null ? string.Format(viewModel.Strings["brokenDateBeforeDescription"], before)
                : viewModel.Strings["brokenDateUnknownDescription"];
            await Application.Current.MainPage.DisplayAlert(viewModel.Strings["brokenDateTitle"], description, viewModel.Strings["ok"]);
        }
    }
}
