// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and Forms (Android only): Forms.Init installs
// the headless platform on the main loop, LoadApplication makes the app the one shown, the back key goes to the
// app's navigation first, and the app hears start/sleep/resume from the activity's lifecycle.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using XApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.Headless.Install(Platform.Android.MainLoop.Current);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        XApplication _application;
        RendererTracker _renderers;
        bool _started;
        bool _stopped;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(XApplication application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            XApplication.Current = application;
            _renderers?.Dispose();
            _renderers = new RendererTracker(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started)
                return;
            _started = true;
            _application?.SendStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!_stopped)
                return;
            _stopped = false;
            _application?.SendResume();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            _renderers?.Dispose();
            base.OnDestroy();
        }

        // The top modal page (else the main page) handles back first; a modal page that does not is popped;
        // only what is left finishes the activity.
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            var modal = mainPage?.Navigation.ModalStack.LastOrDefault();
            if ((modal ?? mainPage)?.SendBackButtonPressed() == true)
                return;
            if (modal != null)
            {
                mainPage.Navigation.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }
    }
}
