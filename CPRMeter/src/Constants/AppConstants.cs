/*
 * Shared numeric thresholds: CCF score targets for one or two rescuers, rate and compression
 * limits, a pause gap, hand-position limits and chart bounds for the timeline.
 */
namespace CPRMeter.Constants
{
    public static class AppConstants
    {
        /// <summary>
        /// Same numbers as ChestCompressionTargetType (70 and 80); change both together.
        /// </summary>
        public const int GoodCCFScoreSingleRescuer = 70;
        public const int GoodCCFScoreTwoRescuer = 80;
        public const int RateLimitLowerValueConst = 100;
        public const int RateLimitUpperValueConst = 120;
        /// <summary>
        /// Lies above the 100–120 band formed by the two rate constants before it. Keep it larger
        /// than the upper value when editing them.
        /// </summary>
        public const int RateLimitMaxValueConst = 220;
        public const int CompressionLowerLimit = 50;
        public const int CompressionUpperLimit = 60;
        public const int BrokenSessionYear = 2008;
        /// <summary>
        /// A gap between compressions longer than this counts as a pause (ms).
        /// </summary>
        public const int PauseThresholdMs = 2000;

        /// <summary>
        /// Bad (49) is lower than Critical (74). Keep that order if either number changes.
        /// </summary>
        public static class HandPositionLimits
        {
            public const int Bad = 49;
            public const int Critical = 74;
        }

        /// <summary>
        /// Each Lower/Upper pair bounds one chart, with Lower below Upper. Editing one value of a
        /// pair can invert that range.
        /// </summary>
        public static class Timeline
        {
            public const int LowerCompressionsChart = 70;
            public const int UpperCompressionsChart = 85;
            public const int LowerCompressionRateChart = 20;
            public const int UpperCompressionRateChart = 80;
            public const int LowerVentilationsChart = 50;
            public const int UpperVentilationsChart = 75;
            public const int LowerVentilationRateChart = 25;
            public const int UpperVentilationRateChart = 75;
        }
    }
}
