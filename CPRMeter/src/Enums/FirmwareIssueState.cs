/*
 * Three firmware issue states numbered from 1; zero names none of them.
 */
namespace CPRMeter.Enums
{
    public enum FirmwareIssueState
    {
        IsDeviceForgot = 1,
        Reconnect = 2,
        Reconecting = 3
    }
}
