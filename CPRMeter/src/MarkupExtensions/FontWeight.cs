/*
 * Nine weights implicitly numbered 0 to 8, so W100 is 0 and W900 is 8.
 */
namespace CPRMeter.MarkupExtensions
{
    public enum FontWeight
    {
        W100,
        W200,
        W300,
        W400,
        W500,
        W600,
        W700,
        W800,
        W900
    }
}
