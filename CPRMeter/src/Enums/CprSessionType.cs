/*
 * Two session kinds. Clinical is 0 and is therefore the default value.
 */
namespace CPRMeter.Enums
{
    public enum CprSessionType
    {
        Clinical = 0,
        Training = 1
    }
}
