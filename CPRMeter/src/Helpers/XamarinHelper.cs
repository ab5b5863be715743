using CPRMeter.Utils;
using Xamarin.Forms;

namespace CPRMeter.Helpers
{
    public static class XamarinHelper
    {
        /// <summary>
        /// Sums the view's position and those of its parents, so the result is the view's
        /// position on the page; a null view gives (0, 0).
        /// </summary>
        public static Coordinates GetViewCoordinates(View view)
        {
            var coordinates = new Coordinates();
            VisualElement element = view;
            while (element != null)
            {
                coordinates.CoordinateX += element.X + element.TranslationX;
                coordinates.CoordinateY += element.Y + element.TranslationY;
                if (element.Parent is ScrollView scrollView)
                {
                    coordinates.CoordinateX -= scrollView.ScrollX;
                    coordinates.CoordinateY -= scrollView.ScrollY;
                }
                element = element.Parent as VisualElement;
            }
            return coordinates;
        }

        public static void SetupDisplayMode(bool isLandscape)
        {
            DeviceOrientationHelper.SetupDisplayMode(isLandscape);
        }
    }
}
