// Stand-in for Mono.Android's Android.Views (no Android here): a plain object tree of views, the window and its
// flags.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000),
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public Context Context { get; }

        public int Id { get; set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ViewStates Visibility { get; set; }

        public bool IsAttachedToWindow { get; private set; }

        /// <summary>
        /// Nothing ever sets this, so it stays 0 even after Measure. On Android, Measure records
        /// the measured width here.
        /// </summary>
        public int MeasuredWidth { get; }

        // Nothing lays out by padding off Android.
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        // Nothing redraws off Android.
        public void Invalidate()
        {
        }

        // Only the head's DropDownView renderer measures, and no page has a DropDownView.
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        // The head asks for it only when the status bar height resource is missing, which it never is here.
        public void GetWindowVisibleDisplayFrame(Rect outRect) => throw new NotSupportedException();

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        /// <summary>
        /// Views start with Id 0 in this stub rather than Android's NO_ID (-1), and no id is
        /// refused. So looking up 0 returns this view, or the first view in depth-first order that
        /// was never given an id. Android returns null for NO_ID.
        /// </summary>
        internal virtual View Find(int id) => Id == id ? this : null;

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        // Host entry points: the view enters or leaves a window.
        public void DispatchAttachedToWindow()
        {
            if (IsAttachedToWindow)
                return;
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        public void DispatchDetachedFromWindow()
        {
            if (!IsAttachedToWindow)
                return;
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// There is no parent bookkeeping or check here, so the same view can be added twice or to
        /// two groups. Android throws when a child already has a parent.
        /// </summary>
        public void AddView(View child)
        {
            _children.Add(child);
        }

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source?.Width ?? WrapContent, source?.Height ?? WrapContent)
            {
            }

            // Nothing lays out by margins off Android.
            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        FrameLayout _decorView;

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        // The window's root: one content frame (Forms puts its pages there).
        public View DecorView
        {
            get
            {
                if (_decorView == null)
                {
                    _decorView = new FrameLayout(Android.App.Application.Context);
                    _decorView.AddView(new FrameLayout(Android.App.Application.Context));
                }
                return _decorView;
            }
        }

        public bool IsStatusBarVisible => (Attributes.Flags & WindowManagerFlags.Fullscreen) == 0;

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        public static LayoutInflater From(Context context) => new LayoutInflater();

        // Only the head's DropDownView adapter inflates, and no page has a DropDownView.
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => throw new NotSupportedException();
    }
}
