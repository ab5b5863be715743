/*
 * Three connect states numbered from 1; a zero value names none.
 */
namespace CPRMeter.Enums
{
    public enum ConnectState
    {
        ConnectionFailed = 1,
        Reconnecting = 2,
        ConnectPage = 3
    }
}
