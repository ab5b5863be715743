/*
 * Launcher activity that shows the splash theme and then starts MainActivity shortly after each
 * resume. Because it is SingleTop, it can also receive package-installer results as new intents,
 * which it reports in a toast or forwards to the installer's confirmation screen.
 */
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Xamarin.Forms;
using CPRMeter.Constants;
using Xamarin.Essentials;

namespace CPRMeter.Droid
{
    [Activity(Label = "CPRmeter", 
        Theme = "@style/CPRMeter.Splash", 
        Icon = "@mipmap/icon", 
        MainLauncher = true, 
        ScreenOrientation = ScreenOrientation.Landscape,
        LaunchMode = LaunchMode.SingleTop)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// OnNewIntent handles an intent only when it carries this action.
        /// </summary>
        private const string PACKAGE_INSTALLED_ACTION = "com.example.android.apis.content.SESSION_API_PACKAGE_INSTALLED";
        /// <summary>
        /// This is async void: the 100 ms delay keeps the splash theme on screen briefly before
        /// MainActivity starts. It runs on every resume, so coming back to this activity launches
        /// MainActivity again.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await Task.Delay(100);
            StartActivity(typeof(MainActivity));
        }

        /// <summary>
        /// SingleTop launch mode delivers intents here when this activity is already at the top of
        /// its task, instead of creating a new instance.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var extras = intent.Extras;
            if (PACKAGE_INSTALLED_ACTION.Equals(intent.Action))
            {
                // ExtraStatus holds a PackageInstallStatus code, which is matched against the enum
                // values below.
                var status = extras.GetInt(PackageInstaller.ExtraStatus);
                var message = extras.GetString(PackageInstaller.ExtraStatusMessage);
                switch (status)
                {
                    case (int) PackageInstallStatus.PendingUserAction:
                        // The installer is asking for user confirmation; its intent is started
                        // only if it resolves to an activity in a package other than this app.
                        var confirmIntent = (Intent)extras.Get(Intent.ExtraIntent);
                        var target = confirmIntent?.ResolveActivity(PackageManager);
                        if (target == null || target.PackageName == PackageName)
                        {
                            break;
                        }
                        // URI grant flags are stripped so the forwarded intent does not pass this
                        // app's URI permissions on.
                        confirmIntent.RemoveFlags(ActivityFlags.GrantReadUriPermission
                                                  | ActivityFlags.GrantWriteUriPermission
                                                  | ActivityFlags.GrantPersistableUriPermission
                                                  | ActivityFlags.GrantPrefixUriPermission);
                        this.StartActivity(confirmIntent);
                        break;
                    case (int) PackageInstallStatus.Success:
                        Toast.MakeText(this, "Install succeeded!", ToastLength.Long).Show();
                        break;
                    // All failure codes share one toast that shows the status number and the
                    // installer's message.
                    case (int) PackageInstallStatus.Failure:
                    case (int) PackageInstallStatus.FailureAborted:
                    case (int) PackageInstallStatus.FailureBlocked:
                    case (int) PackageInstallStatus.FailureConflict:
                    case (int) PackageInstallStatus.FailureIncompatible:
                    case (int) PackageInstallStatus.FailureInvalid:
                    case (int) PackageInstallStatus.FailureStorage:
                        Toast.MakeText(this, "Install failed! " + status + ", " + message, ToastLength.Long).Show();
                        break;
                    default:
                        Toast.MakeText(this, "Unrecognized status received from installer: " + status, ToastLength.Long).Show();
                        break;
                }
            }
        }
    }
}
