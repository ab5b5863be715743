/*
 * Depth unit choice. Millimeters is 0, so an unset value reads as Millimeters.
 */
namespace CPRMeter.Enums
{
    public enum DepthUnits
    {
        Millimeters = 0,
        Inches = 1
    }
}
