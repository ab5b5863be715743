// Stand-in for Mono.Android's Android.Widget (no Android here): Toast shown on the host's screen
// (Xamarin.Essentials.HostScreen.Show), adapters and the list popup as plain objects.
using System;
using System.Collections;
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

        /// <summary>
        /// The context and duration are ignored, and Show hands only the text to the host screen.
        /// Android shows the toast on screen for a short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Xamarin.Essentials.HostScreen.Show(_text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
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
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            /// <summary>
            /// Nothing constructs these args or raises ItemClick in this stub, so Position would
            /// only ever read 0.
            /// </summary>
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

        /// <summary>
        /// The layout and text view ids are dropped, because GetView renders nothing here. Android
        /// keeps them to inflate and fill each row.
        /// </summary>
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            _objects = objects ?? new ArrayList();
        }

        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
            _objects = new ArrayList();
        }

        public Context Context { get; }

        public int Count => _objects.Count;

        public virtual int GetItemViewType(int position) => 0;

        // Only the head's DropDownView renderer asks for rows, and no page has a DropDownView.
        public virtual View GetView(int position, View convertView, ViewGroup parent) => throw new NotSupportedException();
    }

    // Nothing shows or taps the popup off Android (the screen shows the Forms DropDownView itself).
    public class ListPopupWindow : Java.Lang.Object
    {
        public ListPopupWindow(Context context)
        {
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick
        {
            add { }
            remove { }
        }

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
