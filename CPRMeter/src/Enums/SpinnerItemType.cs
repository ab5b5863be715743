/*
 * Spinner item kinds. None is 0, matching the type's default value.
 */
namespace CPRMeter.Enums
{
    public enum SpinnerItemType
    {
        None = 0,
        Info = 1,
        RedCross = 2
    }
}
