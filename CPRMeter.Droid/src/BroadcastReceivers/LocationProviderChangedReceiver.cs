/*
 * Turns an Android location-provider change broadcast into a Xamarin.Forms MessagingCenter
 * message, so shared code can react to GPS being switched on or off without touching Android APIs.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using CPRMeter.Models;
using Xamarin.Forms;
using CPRMeter.Constants;

namespace CPRMeter.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class LocationProviderChangedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Any other action that reaches the receiver is ignored.
            if (!"android.location.PROVIDERS_CHANGED".Equals(intent.Action))
            {
                return;
            }
            
            var manager = (LocationManager) Android.App.Application.Context.GetSystemService(Context.LocationService);
            var enabled = manager.IsProviderEnabled(LocationManager.GpsProvider);
            MessagingCenter.Send(new LocationChangedMessage(), ApplicationPreferences.LocationChanged);
        }
    }
}
