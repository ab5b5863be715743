/*
 * Two surface kinds. Firm is 0, so an unset value reads as Firm.
 */
namespace CPRMeter.Enums
{
    public enum SurfaceType
    {
        Firm = 0,
        Soft = 1
    }
}
