/*
 * Extension helpers for reading resources, converting dp and px, checking network state and OS
 * level, and flattening view trees. The methods that extend object ignore their receiver; that
 * receiver only makes them callable from any object, and the work always goes through the
 * application context or the given Context.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;

namespace CPRMeter.Droid.Utils
{
    /// <summary>
    /// Each value maps to the resource type name that GetIdentifierByType passes to GetIdentifier.
    /// </summary>
    public enum ResourceType { Id, String, Drawable, Raw, Font }
    
    public static class AndroidUtils
    {
        /// <summary>
        /// The receiver is unused; the string comes from the application context.
        /// </summary>
        public static string GetStringFromRes(this object o, int resId)
        {
            return Application.Context.GetString(resId);
        }

        public static Drawable GetDrawableFromRes(this object o, int resId)
        {
            return ContextCompat.GetDrawable(Application.Context, resId);
        }
        
        /// <summary>
        /// Looks a drawable up by file name. GetIdentifier returns 0 for an unknown name, which
        /// becomes null, and any exception also yields null.
        /// </summary>
        public static Drawable GetDrawableFromRes(this object o, string imageName)
        {
            try
            {
                var resId = Application.Context.Resources.GetIdentifier(imageName, "drawable", Application.Context.PackageName);
                return resId == 0 ? null : o.GetDrawableFromRes(resId);
            }
            catch
            {
                return null;
            }
        }
        
        public static Typeface GetFontFromResources(this object o, int resId)
        {
            return ResourcesCompat.GetFont(Application.Context, resId);
        }
        
        /// <summary>
        /// Same lookup as the drawable by name, but in the font resource type; 0 or an exception
        /// gives null.
        /// </summary>
        public static Typeface GetFontFromResources(this object o, string fontName)
        {
            try
            {
                var resId = Application.Context.Resources.GetIdentifier(fontName, "font", Application.Context.PackageName);
                return resId == 0 ? null : o.GetFontFromResources(resId);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// ContextCompat returns a packed ARGB int, which is wrapped here as an Android Color.
        /// </summary>
        public static Color GetColorFromRes(this object o, int resId)
        {
            return new Color(ContextCompat.GetColor(Application.Context, resId));
        }
        
        /// <summary>
        /// GetDimension already converts the dimen to pixels as a float; the value is rounded to
        /// the nearest whole pixel.
        /// </summary>
        public static int GetDimenFromRes(this object o, int resId)
        {
            return (int) Math.Round(Application.Context.Resources.GetDimension(resId));
        }
        
        /// <summary>
        /// Throws when the context, its resources or the name is null. Each enum value maps to a
        /// type name, with id as the default. GetIdentifier returns 0 when no resource matches.
        /// </summary>
        public static int GetIdentifierByType(this Context context, string name, ResourceType resourceType = ResourceType.Id)
        {
            if (context?.Resources == null || name == null)
            {
                throw new ArgumentNullException();
            }

            var typeName = "";
            switch (resourceType)
            {
                case ResourceType.Id:
                    typeName = "id";
                    break;
                case ResourceType.String:
                    typeName = "string";
                    break;
                case ResourceType.Drawable:
                    typeName = "drawable";
                    break;
                case ResourceType.Raw:
                    typeName = "raw";
                    break;
                case ResourceType.Font:
                    typeName = "font";
                    break;
            }

            return context.Resources.GetIdentifier(name, typeName, context.PackageName);
        }
        
        /// <summary>
        /// Multiplies by the screen density and rounds, with midpoints going to the even number: 10
        /// dp at density 2.75 is 27.5, which becomes 28, and 1 dp at density 2.5 becomes 2.
        /// </summary>
        public static int DpToPx(this int dp)
        {
            return (int) Math.Round(dp * Application.Context.Resources.DisplayMetrics.Density);
        }
        
        /// <summary>
        /// Divides by the density and rounds: 100 px at density 3 is 33.33, which becomes 33.
        /// </summary>
        public static int PxToDp(this int px)
        {
            return (int) Math.Round(px / Application.Context.Resources.DisplayMetrics.Density);
        }
        
        public static int DpToPx(this double dp)
        {
            return (int) Math.Round(dp * Application.Context.Resources.DisplayMetrics.Density);
        }
        
        public static int PxToDp(this double px)
        {
            return (int) Math.Round(px / Application.Context.Resources.DisplayMetrics.Density);
        }
        
        /// <summary>
        /// True only when there is an active network that reports itself connected. A missing
        /// service or any exception gives false, and a null context falls back to the application
        /// context.
        /// </summary>
        public static bool IsNetworkAvailable(this Context context)
        {
            try
            {
                var connectivityManager = context != null ?
                    (ConnectivityManager) context.GetSystemService(Context.ConnectivityService) :
                    (ConnectivityManager) Application.Context.GetSystemService(Context.ConnectivityService);
                return connectivityManager?.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// The comparison is strictly above P, so Q and every later level count.
        /// </summary>
        public static bool IsAndroidQOrHigher(this object o)
        {
            return o.IsCurrentHigherThan(BuildVersionCodes.P);
        }

        /// <summary>
        /// True only when the running SDK is strictly above the given level.
        /// </summary>
        public static bool IsCurrentHigherThan(this object o, BuildVersionCodes codes)
        {
            return Build.VERSION.SdkInt > codes;
        }

        /// <summary>
        /// Unlike IsCurrentHigherThan, this includes the given level itself.
        /// </summary>
        public static bool IsCurrentHigherOrEqualTo(this object o, BuildVersionCodes codes)
        {
            return Build.VERSION.SdkInt >= codes;
        }

        /// <summary>
        /// Depth-first walk that collects only leaf views. ViewGroups, including a root that is a
        /// group, are descended into but never added. The same list is passed down the recursion,
        /// so a list supplied by the caller is appended to.
        /// </summary>
        public static List<View> GetViewsRecursively(this View view, List<View> views = null)
        {
            views ??= new List<View>();

            if (view is ViewGroup viewGroup)
            {
                for (var i = 0; i < viewGroup.ChildCount; i++)
                {
                    viewGroup.GetChildAt(i).GetViewsRecursively(views);
                }
            }
            else
            {
                views.Add(view);
            }

            return views;
        }
    }
}
