/*
 * States are numbered implicitly from 0, so Idle is the default value.
 */
namespace CPRMeter.Enums
{
    public enum BleConnectionStatus
    {
        Idle,
        Disconnected,
        Connecting,
        Connected,
        ConnectionFailed,
        Disabled,
    }
}
