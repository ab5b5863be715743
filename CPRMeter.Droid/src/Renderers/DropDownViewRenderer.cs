/*
 * Renders DropDownView as an empty native View that opens a ListPopupWindow listing ItemsSource
 * through SelectedAdapter when the element is tapped. Picking a row writes it back to
 * Element.SelectedItem and closes the popup. The adapter is rebuilt whenever ItemsSource changes,
 * and its selection follows SelectedItem. Tap and item-click handlers are subscribed on attach to
 * the window and removed on detach, which requires OnElementChanged to have created popupWindow
 * beforehand.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Xamarin.Forms.Platform.Android;
using CPRMeter.Controls;
using CPRMeter.Droid.Controls;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CPRMeter.Controls.DropDownView), typeof(CPRMeter.Droid.Renderers.DropDownViewRenderer))]
 
namespace CPRMeter.Droid.Renderers
{
    public class DropDownViewRenderer : ViewRenderer<DropDownView, View>
    {
        /// <summary>
        /// Set when a tap opens the popup; item clicks are acted on only while this flag is set.
        /// </summary>
        private bool isSpinnerOpened;
        private ListPopupWindow popupWindow;
        private SelectedAdapter selectedAdapter;
        
        public DropDownViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DropDownView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                // The native control is an empty View that serves as the popup anchor.
                SetNativeControl(new View(Context));
            }

            // The tap handler moves from the old element to the new one here while the view is in
            // a window; otherwise attach and detach to the window manage the subscriptions.
            if (e.OldElement != null)
            {
                e.OldElement.ViewTapped -= OnElementViewTapped;
            }

            if (e.NewElement != null && IsAttachedToWindow)
            {
                e.NewElement.ViewTapped += OnElementViewTapped;
            }

            if (Element != null)
            {
                // Creating the popup here ensures it exists before OnAttachedToWindow subscribes
                // to its ItemClick.
                InitializeListPopup();
            }
        }

        protected override void OnAttachedToWindow()
        {
            popupWindow.ItemClick += OnPopupWindowItemClick;
            Element.ViewTapped += OnElementViewTapped;
            
            base.OnAttachedToWindow();
        }
        
        protected override void OnDetachedFromWindow()
        {
            popupWindow.ItemClick -= OnPopupWindowItemClick;
            Element.ViewTapped -= OnElementViewTapped;
            
            base.OnDetachedFromWindow();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemsSource")
            {
                InitializeListPopup();
            }

            if (e.PropertyName == "SelectedItem")
            {
                // IndexOf gives -1 when SelectedItem is not in the list. A null ItemsSource gives
                // null, which ?? default turns into 0.
                int? selectedIndex = Element?.ItemsSource?.IndexOf(Element?.SelectedItem);
                selectedAdapter?.SetSelection(selectedIndex ?? default);
            }

            base.OnElementPropertyChanged(sender, e);
        }

        private void InitializeListPopup()
        {
            // The popup is reused across source changes; only the adapter is rebuilt.
            if (popupWindow == null)
            {
                popupWindow = new ListPopupWindow(Context);
            }

            selectedAdapter = new SelectedAdapter(Context, Android.Resource.Layout.SimpleListItem1, Element?.ItemsSource);
            int? elementPosition = Element?.ItemsSource?.IndexOf(Element?.SelectedItem);

            // With no ItemsSource the popup is left without an anchor or adapter. A SelectedItem
            // missing from the list still passes this check, because IndexOf returns -1 rather
            // than null.
            if (!elementPosition.HasValue) { return; }

            selectedAdapter.SetSelection((int) elementPosition);
            popupWindow.AnchorView = Control;
            popupWindow.SetAdapter(selectedAdapter);
            var drawable = ContextCompat.GetDrawable(Context, Resource.Drawable.popup_background);
            popupWindow.SetBackgroundDrawable(drawable);
            // The content width fits the widest row as measured by MeasureContentWidth.
            popupWindow.SetContentWidth(MeasureContentWidth(selectedAdapter));
        }

        private void OnElementViewTapped(object sender, EventArgs e)
        {
            // Without a source the popup has no adapter or anchor to show.
            if (Element?.ItemsSource == null) { return; }

            isSpinnerOpened = true;
            popupWindow.Show();
        }

        private void OnPopupWindowItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (Element == null) { return; }

            if (isSpinnerOpened)
            {
                // e.Position indexes ItemsSource directly, because the adapter was built from that
                // same list.
                Element.SelectedItem = Element.ItemsSource[e.Position];
                isSpinnerOpened = false;
                popupWindow.Dismiss();
            }
        }

        /// <summary>
        /// Measures each adapter row with unspecified constraints and returns the widest row plus
        /// 45 pixels. The recycled view is dropped whenever the view type changes, so a row of one
        /// type is never reused for another. The FrameLayout is a throwaway parent that only gives
        /// inflation its layout params. For example, rows 120 and 180 wide give 225.
        /// </summary>
        private int MeasureContentWidth(SelectedAdapter adapter)
        {
            ViewGroup mMeasureParent = null;
            var maxWidth = 0;
            View itemView = null;
            var itemType = 0;

            var widthMeasureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var heightMeasureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var count = adapter.Count;
            for (var i = 0; i < count; i++)
            {
                var positionType = adapter.GetItemViewType(i);
                if (positionType != itemType)
                {
                    itemType = positionType;
                    itemView = null;
                }

                if (mMeasureParent == null)
                {
                    mMeasureParent = new FrameLayout(Context);
                }
                
                itemView = adapter.GetView(i, itemView, mMeasureParent);
                itemView.Measure(widthMeasureSpec, heightMeasureSpec);

                var itemWidth = itemView.MeasuredWidth;
                if (itemWidth > maxWidth)
                {
                    maxWidth = itemWidth;
                }
            }

            return maxWidth + 45;
        }
    }
}
