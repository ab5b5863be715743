/*
 * Android side of IPlatformService, registered for the DependencyService, covering the device id,
 * opening system settings, handing a cached APK to the package installer through a FileProvider
 * URI, and checking the GPS provider. Each method works from the application context, so none of
 * them needs an activity.
 */
using System.Diagnostics;
using Android;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Provider;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Xamarin.Essentials;
using CPRMeter.Services.Interfaces;
using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(CPRMeter.Droid.Services.PlatformService))]

namespace CPRMeter.Droid.Services
{
    public class PlatformService : IPlatformService
    {
        public string GetDeviceId()
        {
            // Returns the Settings.Secure ANDROID_ID string for this device.
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
        
        public void OpenAppSettings()
        {
            // Opens the system location-source settings screen. NewTask is required because the
            // intent is started from the application context, which has no activity task.
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            intent.AddFlags(ActivityFlags.NewTask);

            try
            {
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                Debug.WriteLine(ex.Message);
                Toast.MakeText(Application.Context, "Error: Gps Activity", ToastLength.Short).Show();
            }
        }

        public void OpenBluetoothSettings()
        { }
        
        public void InstallNewApk()
        {
            var context = Application.Context;
            var intent = new Intent(Intent.ActionInstallPackage);
            // The APK must already be in the cache directory under the ExecutiveFileAsApk name.
            // The FileProvider registered as the package name plus .provider turns it into a
            // content URI for the installer.
            var file = new File(FileSystem.CacheDirectory, CPRMeter.Constants.ApplicationPreferences.ExecutiveFileAsApk);
            var apkURI = FileProvider.GetUriForFile(context, AppInfo.PackageName + ".provider", file);
            
            // SetFlags replaces any existing flags first; the added grants then let the installer
            // read the content URI.
            intent.SetFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            intent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
            intent.SetDataAndType(apkURI, "application/vnd.android.package-archive");
            
            context.StartActivity(intent); // Launch
        }

        public bool IsLocationServiceEnabled()
        {
            // Only the GPS provider is checked; network-based location is not considered.
            var locationManager = (LocationManager) Application.Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }
    }
}
