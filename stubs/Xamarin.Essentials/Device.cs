// Stand-in for Xamarin.Essentials 1.x (the served package throws on this platform): AppInfo, DeviceInfo,
// DeviceDisplay, MainThread and Platform as this app calls them, describing this host as an Android phone.
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string Name => "CPRMeter";

        public static string PackageName => "com.cprmeter.app";

        /// <summary>From the setting CPRMETER_APP_VERSION (read at each call), else 1.0.0.0.</summary>
        public static string VersionString =>
            System.Version.TryParse(Environment.GetEnvironmentVariable("CPRMETER_APP_VERSION"), out var version) ? version.ToString() : "1.0.0.0";

        public static Version Version => System.Version.Parse(VersionString);
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static string Model => "Linux host";

        public static string Manufacturer => "Generic";

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>A 1080 x 1920 pixel phone screen (411 x 731 dp).</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920);

        public static bool KeepScreenOn { get; set; }
    }

    public static class MainThread
    {
        /// <summary>True on the Forms main loop, or when no platform is running yet.</summary>
        public static bool IsMainThread
        {
            get
            {
                try
                {
                    return !Xamarin.Forms.Device.IsInvokeRequired;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            }
        }
    }

    /// <summary>
    /// The real members take Android.App.Activity, Android.OS.Bundle and Android.Content.PM.Permission[]. This stand-in
    /// must not depend on the Android stand-in (that one calls HostScreen), so the parameters are object and
    /// CurrentActivity is dynamic: the Droid code calls CurrentActivity.Window.AddFlags(...) on it without a cast.
    /// </summary>
    public static class Platform
    {
        public static dynamic CurrentActivity { get; private set; }

        public static void Init(object activity, object bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
            // Permissions are granted at once here, so no request is waiting for this answer.
        }
    }
}
