/*
 * Skia canvas view that draws an SKSvg picture centred and scaled to fit its bounds, and hides
 * itself while no source is set. Assigning SvgSource requests a repaint, and OnPaintSurface then
 * either draws the picture or collapses the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Android;
using System;

namespace CPRMeter.Droid.Controls
{
    public class SvgImage : SKCanvasView
    {
        private SKSvg svgSource;
        
        public SKSvg SvgSource
        {
            get => svgSource;
            set
            {
                svgSource = value;
                // A source shows the view again after a paint without one hid it.
                if (svgSource != null)
                    Visibility = ViewStates.Visible;
                // A redraw is requested even for null, so the next paint runs the branch that
                // hides the view.
                Invalidate();
            }
        }

        public SvgImage(Context context) : base(context)
        {
        }

        public SvgImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SvgImage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected SvgImage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);
            
            SKCanvas canvas = args.Surface.Canvas;
            // Clearing first keeps the previous picture from showing through when the source
            // changes or is removed.
            canvas.Clear();
            
            if (SvgSource == null)
            {
                // With no source the view hides itself until a source is set.
                Visibility = ViewStates.Gone;
                return;
            }

            // Fit to view: the origin moves to the view centre, the canvas is scaled by the
            // smaller axis ratio so the whole viewBox fits, then the viewBox centre is moved onto
            // the origin. For example, a 400x200 view and a 100x100 viewBox give ratios 4 and 2,
            // so a scale of 2 draws a 200x200 picture centred horizontally.
            SKImageInfo info = args.Info;
            canvas.Translate(info.Width / 2f, info.Height / 2f);
            var rect = SvgSource.ViewBox;
            var xRatio = info.Width / rect.Width;
            var yRatio = info.Height / rect.Height;
            var ratio = Math.Min(xRatio, yRatio);
            canvas.Scale(ratio);
            canvas.Translate(-rect.MidX, -rect.MidY);
            canvas.DrawPicture(SvgSource.Picture);
        }
    }
}
