/*
 * Point roles with explicit values: Default is 0, Start is 1 and End is 2.
 */
namespace CPRMeter.Models
{
    public enum PointType
    {
        Default = 0,
        Start = 1,
        End = 2
    }
}
