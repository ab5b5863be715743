// Stand-in for Mono.Android's Android.Widget (no Android here): Toast shown on the host's screen
// (Xamarin.Essentials.HostScreen.Show), adapters and the list popup as plain objects.
using System;
using System.Collections;
using System.Reflection;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        // Xamarin.Essentials references this assembly, so its HostScreen is found by name.
        public void Show()
        {
            var screen = Type.GetType("Xamarin.Essentials.HostScreen, Xamarin.Essentials", false);
            var show = (screen?.GetField("Show", BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                        ?? screen?.GetProperty("Show", BindingFlags.Public | BindingFlags.Static)?.GetValue(null)) as Action<string>;
            if (show != null)
                show(_text);
            else
                Console.WriteLine(_text);
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        // About half an em per character at 14 sp.
        internal override (int Width, int Height) ContentSize()
        {
            var textSize = 14 * Context.Resources.DisplayMetrics.Density;
            return ((int)Math.Ceiling((Text?.Length ?? 0) * textSize * 0.55), (int)Math.Ceiling(textSize * 1.2));
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        // Set on a window's decor view.
        internal Window Window { get; set; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public class ArrayAdapter : Java.Lang.Object, IListAdapter
    {
        readonly int _resource;
        readonly int _textViewResourceId;
        readonly IList _objects;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, (IList)null)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, (IList)null)
        {
        }

        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, (IList)objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : this(context, resource, textViewResourceId, (IList)objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            _objects = objects ?? new ArrayList();
        }

        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
            _objects = new ArrayList();
        }

        public Context Context { get; }

        public int Count => _objects.Count;

        public virtual int GetItemViewType(int position) => 0;

        // The row layout with the item's text in its TextView (the framework's simple_list_item_1 is one TextView).
        public virtual View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? (_resource == Android.Resource.Layout.SimpleListItem1
                ? new TextView(Context)
                : LayoutInflater.From(Context).Inflate(_resource, parent, false));
            var text = _textViewResourceId != 0 ? view.FindViewById<TextView>(_textViewResourceId) : view as TextView;
            text.Text = _objects[position]?.ToString();
            return view;
        }
    }

    // Nothing shows or taps the popup off Android (the screen shows the Forms DropDownView itself).
    public class ListPopupWindow : Java.Lang.Object
    {
        public ListPopupWindow(Context context)
        {
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public View AnchorView { get; set; }

        public void SetAdapter(IListAdapter adapter)
        {
        }

        public void SetBackgroundDrawable(Drawable d)
        {
        }

        public void SetContentWidth(int width)
        {
        }

        public void Show()
        {
        }

        public void Dismiss()
        {
        }
    }
}
