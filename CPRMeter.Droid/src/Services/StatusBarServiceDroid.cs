/*
 * Hides or shows the status bar by toggling the fullscreen window flag on whichever activity
 * Xamarin.Essentials reports as current.
 */
using Android.Views;
using CPRMeter.Services;
using Xamarin.Essentials;
using WindowManagerFlags = Android.Views.WindowManagerFlags;

namespace CPRMeter.Droid.Services
{
    public class StatusBarServiceDroid : IStatusBarService
    {
        public void HideStatusBar()
        {
            Platform.CurrentActivity.Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowStatusBar()
        {
            Platform.CurrentActivity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
