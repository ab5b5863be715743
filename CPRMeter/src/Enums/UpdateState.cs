/*
 * Five update states numbered 0 to 4; UpdateNeeded is the default value.
 */
namespace CPRMeter.Enums
{
    public enum UpdateState
    {
        UpdateNeeded = 0,
        Updating = 1,
        Updated = 2,
        UpdateFailed = 3,
        UpdateFinallyFailed = 4
    }
}
