// Stand-in for Plugin.DeviceOrientation 1.x (not served here; it also covers the .Abstractions assembly): locking and
// unlocking the screen orientation. The lock is remembered and reported through CurrentOrientation/OrientationChanged.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait,
        LandscapeLeft,
        LandscapeRight,
        PortraitUp,
        PortraitDown
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientations Orientation { get; set; }
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations CurrentOrientation { get; }

        event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        void LockOrientation(DeviceOrientations orientation);

        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static IDeviceOrientation Current { get; } = new HostDeviceOrientation();

        public static bool IsSupported => true;
    }

    /// <summary>The phone is held upright; a lock turns the screen to the locked orientation.</summary>
    internal sealed class HostDeviceOrientation : IDeviceOrientation
    {
        private DeviceOrientations _locked = DeviceOrientations.Undefined;

        public DeviceOrientations CurrentOrientation => _locked == DeviceOrientations.Undefined ? DeviceOrientations.Portrait : _locked;

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public void LockOrientation(DeviceOrientations orientation) => Change(orientation);

        public void UnlockOrientation() => Change(DeviceOrientations.Undefined);

        private void Change(DeviceOrientations locked)
        {
            var before = CurrentOrientation;
            _locked = locked;
            if (CurrentOrientation != before)
            {
                OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = CurrentOrientation });
            }
        }
    }
}
