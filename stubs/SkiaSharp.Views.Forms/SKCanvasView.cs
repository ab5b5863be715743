// Stand-in for SkiaSharp.Views.Forms 2.88 (not served here): SKCanvasView as a plain Forms view (team contract). It has
// no platform renderer; the terminal screen drives it through ISKCanvasViewController: it sets the canvas size,
// paints it into a real SKSurface (written as PNG) and delivers taps as touch events.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited,
        WheelChanged
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKTouchAction type, SKPoint location)
        {
            ActionType = type;
            Location = location;
        }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }
    }

    public interface ISKCanvasViewController : IViewController
    {
        void OnPaintSurface(SKPaintSurfaceEventArgs e);

        void OnTouch(SKTouchEventArgs e);

        void SetCanvasSize(SKSize size);
    }

    public class SKCanvasView : View, ISKCanvasViewController
    {
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

        /// <summary>The size in pixels of the last surface painted (empty until the screen sets it).</summary>
        public SKSize CanvasSize { get; private set; }

        // The screen paints the canvas when it is tapped, not when it is invalidated.
        public void InvalidateSurface()
        {
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected virtual void OnTouch(SKTouchEventArgs e) => Touch?.Invoke(this, e);

        void ISKCanvasViewController.OnPaintSurface(SKPaintSurfaceEventArgs e) => OnPaintSurface(e);

        /// <summary>Touches reach the view only while EnableTouchEvents is on, as with the real renderers.</summary>
        void ISKCanvasViewController.OnTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        void ISKCanvasViewController.SetCanvasSize(SKSize size) => CanvasSize = size;
    }
}
