/*
 * Holds four independent Limits objects, each created empty so no property starts null.
 */
using Zalrevel.LifeDesign.XamarinQcpr.Components.Common;

namespace CPRMeter.Models
{
    public class LimitsSettingsModel
    {
        public Limits CompressionLimits { get; set; } = new Limits();
        
        public Limits VentilationLimits { get; set; } = new Limits();

        public Limits CompressionRateLimits { get; set; } = new Limits();

        public Limits VentilationRateLimits { get; set; } = new Limits();
    }
}
