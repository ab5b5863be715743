// Stand-in for Zalrevel.Events.Models (not served here): event payloads, written from AnalyticService.
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Zalrevel.Events.Models
{
    public class SecuritySettings
    {
    }

    public class ApplicationSessionStart
    {
        public Application Application { get; set; }
        public Device Device { get; set; }
        public SecuritySettings SecuritySettings { get; set; }
    }

    public class Context
    {
        public string SimcaptureUserId { get; set; }
        public string SimcaptureOrganisationId { get; set; }
        public string ZalrevelConnectOrganisationId { get; set; }
        public string ZalrevelConnectUserId { get; set; }
        public string ManikinConnectId { get; set; }
        public string TrainingScenarioId { get; set; }
        public string TrainingSessionId { get; set; }
    }

    public class CprScore
    {
        public int FlowFractionPercentage { get; set; }
    }

    public class CprTrainingStatisticsCompressions
    {
        public double AverageDepthMm { get; set; }
        public long AveragePauseTimeMs { get; set; }
        public double AdequateDepthPercentage { get; set; }
        public double AdequateCompressionRatePercentage { get; set; }
        public double AdequateCompressionReleasePercentage { get; set; }
        public double AverageCompressionRate { get; set; }
        public int CompressionCount { get; set; }
        public int LongestPauseInSeconds { get; set; }
    }

    public class CprTrainingStatisticsOthers
    {
        public string SurfaceType { get; set; }
    }

    public class CprTrainingStatistics
    {
        public CprTrainingStatisticsCompressions Compressions { get; set; }
        public CprTrainingStatisticsOthers Others { get; set; }
    }

    public class TrainingSessionEnd
    {
        public Context Context { get; set; }
        public Manikin Manikin { get; set; }
        public TrainingSession TrainingSession { get; set; }
        public CprScore CprScore { get; set; }
        public CprTrainingStatistics CprTrainingStatistics { get; set; }
    }

    public class ManikinConnected
    {
        public Context Context { get; set; }
        public Manikin Manikin { get; set; }
    }

    public class ManikinDisconnect
    {
        public Context Context { get; set; }
        public bool IsDisconnectedFromUser { get; set; }
    }

    public class UserInteractionTransitionData
    {
        public InteractionType InteractionType { get; set; }
        public string Value { get; set; }
    }

    public class UserInteraction
    {
        public string PageContext { get; set; }
        public string PageElementName { get; set; }
        public UserInteractionTransitionData TransitionData { get; set; }
    }
}
