/*
 * Five connect-page states numbered 1 to 5; the default zero names none.
 */
namespace CPRMeter.Enums
{
    public enum ConnectPageState
    {
        BluetoothAndLocationTurnedOff = 1,
        Searching = 2,
        NoSessionsFound = 3,
        Sessions = 4,
        NoCprDevicesFound = 5
    }
}
