/*
 * Hosts the Android side of the app. OnCreate initialises the image, Essentials, Forms, card-view
 * and current-activity libraries, then loads the shared App with this activity as its platform
 * initializer, which supplies the two platform singletons in RegisterTypes. When the window has a
 * translucent status bar, the bar's height in dp becomes the top of App.SafeAreaInsets. A
 * location-provider receiver created in OnCreate is registered in OnResume and unregistered in
 * OnPause. On the root page, exiting takes a second back press within two seconds.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FFImageLoading.Extensions;
using FFImageLoading.Forms.Platform;
using PanCardView.Droid;
using Plugin.CurrentActivity;
using Prism;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CPRMeter.Droid.BroadcastReceivers;
using CPRMeter.Droid.Services;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;

namespace CPRMeter.Droid
{
    [Activity(Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity, IPlatformInitializer
    {
        /// <summary>
        /// Set by the first back press on the root page and cleared by a delayed callback 2000 ms
        /// later; a second press while it is true exits.
        /// </summary>
        bool _backToExitPressedOnce;

        /// <summary>
        /// Created once in OnCreate and reused for every OnResume/OnPause registration pair.
        /// </summary>
        LocationProviderChangedReceiver receiver;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            receiver = new LocationProviderChangedReceiver();
            // Both handlers only write the exception to the log and do not set it as handled.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            CachedImageRenderer.Init(true);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            CardsViewRenderer.Preserve();
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            // Every library initialisation above runs before App is constructed here.
            LoadApplication(new App(this));

            var winParams = Window.Attributes;
            // Without a translucent status bar the method ends here, and SafeAreaInsets keeps
            // whatever value App gives it.
            if ((winParams.Flags & WindowManagerFlags.TranslucentStatus) == 0)
                return;

            var statusBarHeightResId =
                Resources.GetIdentifier("status_bar_height", "dimen",
                    "android");
            var statusBarHeight = 0;
            // GetIdentifier returns 0 when the resource is absent; the top of the visible frame,
            // converted the same way, is used instead.
            if (statusBarHeightResId > 0)
            {
                // PixelsToDp turns the pixel size into device-independent units, e.g. 72 px at
                // density 3 gives 24.
                statusBarHeight = (int)Resources.GetDimensionPixelSize(statusBarHeightResId).PixelsToDp();
            }
            else
            {
                var visibleRect = new Android.Graphics.Rect();
                Window.DecorView.GetWindowVisibleDisplayFrame(visibleRect);
                statusBarHeight = (int)visibleRect.Top.PixelsToDp();
            }
            
            // A height of zero leaves the inset unchanged.
            if (statusBarHeight > 0)
            {
                App.SafeAreaInsets = new Thickness(0, statusBarHeight, 0, 0);
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarded first so that Xamarin.Essentials permission requests waiting on this
            // result can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs args)
        {
            Android.Util.Log.Info("Setup", "Unhandled exception: " + args.Exception?.ToString());
            System.Diagnostics.Debug.Write("Unhandled exception: " + args.Exception?.ToString());
        }
        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs args)
        {
            System.Diagnostics.Debug.Write("Unhandled exception: " + args.Exception?.ToString());
        }
        public override void OnBackPressed()
        {
            // The decor view's child count is part of the root-page test below; with more than two
            // children, back is passed on to the default handling.
            var rootViewGroup = ((Android.App.Activity)Forms.Context).Window.DecorView as ViewGroup;
            var childCount = rootViewGroup.ChildCount;
            // Exit handling applies only when the navigation stack holds at most one page and no
            // modal page is open.
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count <= 1 && Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Count <= 0 && childCount <= 2)
            {
                if (_backToExitPressedOnce)
                {
                    base.OnBackPressed();
                    // After the default back handling, the process is killed rather than left in
                    // the background.
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
                else
                {
                    _backToExitPressedOnce = true;
                    Toast.MakeText(this, "Tap again to exit", ToastLength.Short).Show();
                    // For example, presses 1.5 s apart exit, while presses 2.5 s apart show the
                    // toast again.
                    new Handler().PostDelayed(() => { _backToExitPressedOnce = false; }, 2000);
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }
        
        /// <summary>
        /// Each service is registered as a singleton, so the container hands out one shared
        /// instance of each.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IPlatformService, PlatformService>();
            containerRegistry.RegisterSingleton<IStatusBarService, StatusBarServiceDroid>();
        }


        protected override void OnResume()
        {
            try
            {

            }
            finally
            {
                base.OnResume();

                // Re-register receiver
                var filter = new IntentFilter("android.location.PROVIDERS_CHANGED");
                // The receiver listens for both provider-change actions.
                filter.AddAction("android.intent.action.PROVIDER_CHANGED");
                RegisterReceiver(receiver, filter);
            }
        }

        protected override void OnPause()
        {
            try
            {
                // Unregister receiver on pause to prevent throwing exceptions
                // when registering twice
            }
            finally
            {
                // Runs before base.OnPause and balances the registration made in OnResume.
                UnregisterReceiver(receiver);
                base.OnPause();
            }
        }
    }
}
