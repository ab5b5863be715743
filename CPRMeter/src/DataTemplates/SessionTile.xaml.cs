/*
 * A session tile that raises InformationTapped with the tapped view's coordinates and its bound
 * CprSession, or with null arguments from a second tap handler.
 */
using System;
using CPRMeter.ViewModels;
using I18NPortable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CPRMeter.Models;
using CPRMeter.Enums;
using CPRMeter.Helpers;

namespace CPRMeter.DataTemplates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SessionTile : Frame
	{
		public II18N Strings { get; } = I18N.Current;
		
		public event EventHandler<Tuple<Coordinates, CprSession>> InformationTapped;

		public SessionTile()
		{
            InitializeComponent();
		}

		private void Tap_OnTapped(object sender, EventArgs e)
		{
			var session = (CprSession) BindingContext;
			
			Coordinates coordinates = XamarinHelper.GetViewCoordinates(sender as View);
			
			InformationTapped?.Invoke(this, new Tuple<Coordinates, CprSession>(coordinates, session));
			// Set after the event fires, so listeners still see the earlier value.
			session.IsBrokenDatePopupAlreadyShowed = true;
        }
        
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Listeners must handle a null argument here.
            InformationTapped?.Invoke(this, null);
        }
	}
}
