// Stand-in for Plugin.DeviceOrientation: records whether the screen orientation is locked, and to which.
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Portrait,
        Landscape
    }

    public class DeviceOrientationImplementation
    {
        public DeviceOrientations? LockedOrientation { get; private set; }

        /// <summary>
        /// Only records the value, whereas the plugin itself locks the device screen to that
        /// orientation.
        /// </summary>
        public void LockOrientation(DeviceOrientations orientation)
        {
            LockedOrientation = orientation;
        }

        public void UnlockOrientation()
        {
            LockedOrientation = null;
        }
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static DeviceOrientationImplementation Current { get; } = new DeviceOrientationImplementation();
    }
}
