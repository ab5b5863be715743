/*
 * Four protocol kinds. HPCPR is 0 and is the default value.
 */
namespace CPRMeter.Enums
{
    public enum ResuscitationProtocolType
    {
        HPCPR = 0,
        CPR = 1,
        Compressions = 2,
        Ventilations = 3
    }
}
