// Stand-in for Plugin.DeviceOrientation 1.x (not served here; it also covers the .Abstractions assembly): locking and
// unlocking the screen orientation. The terminal screen has no orientation and nothing reads the lock back, so
// locking does nothing here.
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Landscape,
        Portrait,
        LandscapeLeft
    }

    public interface IDeviceOrientation
    {
        void LockOrientation(DeviceOrientations orientation);

        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static IDeviceOrientation Current { get; } = new HostDeviceOrientation();
    }

    internal sealed class HostDeviceOrientation : IDeviceOrientation
    {
        public void LockOrientation(DeviceOrientations orientation)
        {
        }

        public void UnlockOrientation()
        {
        }
    }
}
