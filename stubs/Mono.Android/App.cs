// Stand-in for Mono.Android's Android.App (no Android here): Activity with its lifecycle callbacks, which the host
// drives through the Perform* entry points (Android's ActivityThread does that), and the Application context.
using System;
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LaunchMode LaunchMode { get; set; }
    }

    // The host's part of Android (activity manager and process): the launcher sets these.
    public static class ActivityThread
    {
        // Starts the activity an intent names, or what the host opens for its action; throws ActivityNotFoundException.
        public static Action<Context, Intent> StartActivity { get; set; }

        // Finishes an activity (Activity.Finish).
        public static Action<Activity> FinishActivity { get; set; }

        // The component the host would start for an intent that names none, or null.
        public static Func<Intent, ComponentName> Resolve { get; set; }

        // A new process: no receivers registered.
        public static void Reset()
        {
            lock (Context.Receivers)
                Context.Receivers.Clear();
        }
    }

    public class Application : Context
    {
        readonly Resources _resources;
        readonly PackageManager _packageManager = new PackageManager();
        readonly ContentResolver _contentResolver = new ContentResolver();
        readonly LocationManager _locationManager = new LocationManager();
        readonly ConnectivityManager _connectivityManager = new ConnectivityManager();

        // The app's package: its name and the assembly holding its resources (Resources/... and AndroidManifest.xml).
        public Application(string packageName, Assembly package)
        {
            PackageName = packageName;
            _resources = new Resources(package);
        }

        // Set by the host when the app's process starts.
        public static Context Context { get; set; }

        public override Resources Resources => _resources;

        public override string PackageName { get; }

        public override PackageManager PackageManager => _packageManager;

        public override ContentResolver ContentResolver => _contentResolver;

        public override Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LocationService:
                    return _locationManager;
                case ConnectivityService:
                    return _connectivityManager;
                default:
                    return null;
            }
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityThread.FinishActivity?.Invoke(this);
        }

        // Applies the manifest theme: window flags come from its windowFullscreen/windowTranslucentStatus items.
        public void SetTheme(string theme)
        {
            var items = Resources.GetStyleItems(theme);
            if (items.TryGetValue("android:windowTranslucentStatus", out var translucent) && translucent == "true")
                Window.AddFlags(WindowManagerFlags.TranslucentStatus);
            if (items.TryGetValue("android:windowFullscreen", out var fullscreen) && fullscreen == "true")
                Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        // Lifecycle entry points for the host.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        public void PerformRestart() => OnRestart();

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy() => OnDestroy();

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }
}
