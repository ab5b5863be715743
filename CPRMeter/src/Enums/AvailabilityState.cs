/*
 * Three availability states numbered from 1, so a zero value names none.
 */
namespace CPRMeter.Enums
{
    public enum AvailabilityState
    {
        All = 1,
        Bluetooth = 2,
        Location = 3
    }
}
