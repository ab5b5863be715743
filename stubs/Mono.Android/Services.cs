// Stand-in for Mono.Android's system services and settings (no Android here): Android.Locations, Android.Net,
// Android.Provider, Android.Media. Location on/off is the host's knob (LocationManager.LocationEnabled).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        // Host knob: the phone's location switch (the host sends android.location.PROVIDERS_CHANGED when it flips).
        public static bool LocationEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider) => LocationEnabled;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // The head's network check has no callers.
        public NetworkInfo ActiveNetworkInfo => null;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            // ANDROID_ID: 16 hex digits, fixed for this machine, user ($HOME) and app package.
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var seed = Environment.MachineName + "|" + Environment.GetEnvironmentVariable("HOME") + "|" + Android.App.Application.Context?.PackageName;
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
                return string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
            }
        }
    }
}

namespace Android.Media
{
    // Imported by SplashActivity; nothing of it is used.
    public class AudioManager : Java.Lang.Object
    {
    }
}
