/*
 * Renders every Xamarin.Forms Editor on Android with the native EditText background removed and
 * with no margins or padding, so only the bare text shows.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(CPRMeter.Droid.Renderers.BorderlessEditorRenderer))]

namespace CPRMeter.Droid.Renderers
{
    public class BorderlessEditorRenderer : EditorRenderer
    {
        public BorderlessEditorRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Runs only when the first element is attached, which is when the native control has
            // just been created.
            if (e.OldElement == null)
            {
                Control.Background = null;
                // Margins and padding are cleared on both the renderer and the native control, so
                // neither adds space around the text.
                var parms = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                parms.SetMargins(0, 0, 0, 0);
                LayoutParameters = parms;
                Control.LayoutParameters = parms;
                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
