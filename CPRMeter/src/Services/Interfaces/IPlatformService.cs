/*
 * Platform calls: device id, opening settings screens, installing an APK and checking location
 * services.
 */
namespace CPRMeter.Services.Interfaces
{
    public interface IPlatformService
    {
        string GetDeviceId();
        void OpenAppSettings();
        void InstallNewApk();
        void OpenBluetoothSettings();
        bool IsLocationServiceEnabled();
    }
}
