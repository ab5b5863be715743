/*
 * Renders every Xamarin.Forms Entry on Android with its native EditText background removed, so the
 * text box shows without the default underline.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(CPRMeter.Droid.Renderers.BorderlessEntryRenderer))]

namespace CPRMeter.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // The background is cleared only when the first element is attached to the newly
            // created control.
            if (e.OldElement == null)
            {
                Control.Background = null;
            }
        }
    }
}
