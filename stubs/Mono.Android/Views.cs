// Stand-in for Mono.Android's Android.Views (no Android here): a plain object tree of views, the window and its
// flags, and a LayoutInflater that builds views from the app's Resources/layout/*.xml.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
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

        public ViewGroup Parent { get; internal set; }

        public bool IsAttachedToWindow { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public int MeasuredWidth { get; protected set; }
        public int MeasuredHeight { get; protected set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        // Nothing redraws off Android.
        public void Invalidate()
        {
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        // The content size plus padding; an Exactly spec wins.
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var content = ContentSize();
            MeasuredWidth = Resolve(content.Width + PaddingLeft + PaddingRight, widthMeasureSpec);
            MeasuredHeight = Resolve(content.Height + PaddingTop + PaddingBottom, heightMeasureSpec);
        }

        internal virtual (int Width, int Height) ContentSize() => (0, 0);

        static int Resolve(int size, int spec) =>
            MeasureSpec.GetMode(spec) == MeasureSpecMode.Exactly || (MeasureSpec.GetMode(spec) == MeasureSpecMode.AtMost && MeasureSpec.GetSize(spec) < size)
                ? MeasureSpec.GetSize(spec)
                : size;

        // The window's frame less the status bar, when the window shows it.
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var metrics = Context.Resources.DisplayMetrics;
            outRect.Left = 0;
            outRect.Top = Window.StatusBarVisible(this) ? (int)Math.Round(24 * metrics.Density) : 0;
            outRect.Right = (int)Math.Round(411 * metrics.Density);
            outRect.Bottom = (int)Math.Round(731 * metrics.Density);
        }

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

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

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));

            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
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

        public void AddView(View child)
        {
            child.Parent = this;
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

        // Children side by side (the widest wins for the width of a frame).
        internal override (int Width, int Height) ContentSize()
        {
            var width = 0;
            var height = 0;
            foreach (var child in _children)
            {
                child.Measure(0, 0);
                width = Math.Max(width, child.MeasuredWidth);
                height += child.MeasuredHeight;
            }
            return (width, height);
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
                    _decorView = new FrameLayout(Android.App.Application.Context) { Window = this };
                    _decorView.AddView(new FrameLayout(Android.App.Application.Context));
                }
                return _decorView;
            }
        }

        public bool IsStatusBarVisible => (Attributes.Flags & WindowManagerFlags.Fullscreen) == 0;

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        internal static bool StatusBarVisible(View view)
        {
            while (view.Parent != null)
                view = view.Parent;
            return !(view is FrameLayout frame && frame.Window != null) || frame.Window.IsStatusBarVisible;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;

        LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var resources = _context.Resources;
            var document = resources.OpenXml("layout", resources.Name(resource, "layout"));
            var view = Build(document.Root, resources);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement element, Resources resources)
        {
            var a = Resources.AndroidNs;
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView":
                    view = new TextView(_context) { Text = Text((string)element.Attribute(a + "text"), resources) };
                    break;
                case "EditText":
                    view = new EditText(_context) { Text = Text((string)element.Attribute(a + "text"), resources) };
                    break;
                case "View":
                    view = new View(_context);
                    break;
                default:
                    var group = new FrameLayout(_context);
                    foreach (var child in element.Elements())
                        group.AddView(Build(child, resources));
                    view = group;
                    break;
            }
            var id = (string)element.Attribute(a + "id");
            if (id != null)
                view.Id = resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", _context.PackageName);
            var padding = (string)element.Attribute(a + "padding");
            if (padding != null)
            {
                var px = (int)Math.Round(resources.ToPixels(padding));
                view.SetPadding(px, px, px, px);
            }
            return view;
        }

        static string Text(string text, Resources resources) =>
            text != null && text.StartsWith("@string/") ? resources.GetValue("string", text.Substring(8)) : text;
    }
}
