/*
 * Two languages. English is 0, so an unset value reads as English.
 */
namespace CPRMeter.Enums
{
    public enum Language
    {
        English = 0,
        Chinese = 1,
    }
}
