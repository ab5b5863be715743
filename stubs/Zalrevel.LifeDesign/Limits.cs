// Stand-in for Zalrevel.LifeDesign (the meter maker's design components, not served here): the limit range
// LimitsSettingsModel holds.
namespace Zalrevel.LifeDesign.XamarinQcpr.Components.Common
{
    public class Limits
    {
    }
}
