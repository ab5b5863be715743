/*
 * Locks the phone screen orientation through the CrossDeviceOrientation plugin; on tablets, both
 * methods instead release any lock so the device rotates freely. SetupDisplayMode picks landscape
 * or portrait from a flag, and SetSpecificPhoneOrientation locks to a value the caller gives.
 */
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;

namespace CPRMeter.Utils
{
    public static class DeviceOrientationHelper
    {
        public static void SetupDisplayMode(bool isLandscapeMode)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                CrossDeviceOrientation.Current.UnlockOrientation();
            }
            else if (isLandscapeMode)
            {
                // iOS gets LandscapeLeft, while other platforms get the generic Landscape value.
                CrossDeviceOrientation.Current.LockOrientation(Device.RuntimePlatform == Device.iOS ? DeviceOrientations.LandscapeLeft : DeviceOrientations.Landscape);
            }
            else
            {
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
            }
        }

        public static void SetSpecificPhoneOrientation(DeviceOrientations orientation)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                CrossDeviceOrientation.Current.UnlockOrientation();
            }
            else
            {
                CrossDeviceOrientation.Current.LockOrientation(orientation);
            }
        }
    }
}
