/*
 * Array adapter for the dropdown popup that inflates the custom dropdown_item layout for each row
 * and writes the item's ToString into its text view. Rows are read by position from the list kept
 * in itemSource, and a selected index can be stored through SetSelection.
 */
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using Exception = System.Exception;
using System.Collections;

namespace CPRMeter.Droid.Controls
{
    public class SelectedAdapter : ArrayAdapter
    {
        private IList itemSource;
        /// <summary>
        /// -1 means no row is selected; SetSelection overwrites it with whatever index it is given.
        /// </summary>
        private int selectedIndex = -1;

        public SelectedAdapter(Context context, int resource) : base(context, resource)
        {
        }

        public SelectedAdapter(Context context, int resource, int textViewResourceId) : base(
            context, resource, textViewResourceId)
        {
        }

        /// <summary>
        /// Only this constructor keeps the list that GetItemView indexes by position, so rows can
        /// be drawn only from an adapter built this way.
        /// </summary>
        public SelectedAdapter(Context context, int resource, IList objects) : base(context, resource, objects)
        {
            itemSource = objects;
        }

        public SelectedAdapter(Context context, int resource, Java.Lang.Object[] objects) : base(context, resource, objects)
        {
        }

        public SelectedAdapter(Context context, int resource, int textViewResourceId, IList objects) : base(
            context, resource, textViewResourceId, objects)
        {
        }

        public SelectedAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : base(
            context, resource, textViewResourceId, objects)
        {
        }

        protected SelectedAdapter(System.IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public void SetSelection(int index)
        {
            selectedIndex = index;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetItemView(position, convertView, parent);
        }

        /// <summary>
        /// Inflates a fresh row on every call rather than reusing convertView. The parent supplies
        /// layout params, while attachToRoot false keeps the row unattached. A null item yields
        /// null text through the ?. on ToString.
        /// </summary>
        private View GetItemView(int position, View convertView, ViewGroup parent)
        {
            var item = itemSource[position];
            var inflater = LayoutInflater.From(Context);
            var view = inflater.Inflate(Resource.Layout.dropdown_item, parent, false);
            var textView = view.FindViewById<TextView>(Resource.Id.dropdown_item_text);
            textView.Text = item?.ToString();

            return view;
        }
    }
}
