/*
 * Gathers everything recorded and computed for one training session: setup choices, scoring, raw
 * compression and ventilation events, and the chart series drawn from them. Newtonsoft.Json
 * serializes it, except for the derived score and the improvement tips, which are marked to be
 * skipped. Event lists and chart containers start empty rather than null, so code can add to them
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CPRMeter.Models.Events;
using Zalrevel.Ble.ServiceDefinitions.Session;
using Zalrevel.Life.Charts.Abstractions;
using Zalrevel.TeamReporter.SummaryVideoLabelCreator.Improvement;
using Newtonsoft.Json;
using AxisData = Zalrevel.Life.Charts.AxisData;
using CPRMeter.Enums;

namespace CPRMeter.Models
{
    public class TrainingSessionDataModel
    {
        /// <summary>
        /// Nullable, so an instance with no id serializes Id as null.
        /// </summary>
        public int? Id { get; set; }
        public string Title { get; set; }

        public ResuscitationProtocolType Protocol { get; set; }
        public ChestCompressionTargetType ChestCompressionTarget { get; set; }
        public string ManikinType { get; set; }
        public DateTime CreatedAt { get; set; }

        [JsonIgnore]
        public float CurrentScore => Score?.TotalScore ?? 0;
        public CprSession Session { get; set; }
        public ObservableCollection<CprSession> Sessions { get; set; }
        public Scoring Score { get; set; }
        public AdditionalScoring AdditionalScoring { get; set; }
        public EpisodeDuration EpisodeDuration { get; set; }
        public IList<CompressionEventModel> CompressionData { get; set; } = new List<CompressionEventModel>();
        public IList<VentilationEventModel> VentilationData { get; set; } = new List<VentilationEventModel>();

        public DateTime FirstEventStartTime { get; set; }
        public DateTime FirstCompressionTime { get; set; }

        public bool HasHandPositionFeedbackTurnOn { get; set; }
        public bool HasTooDeepCompressionsTurnOn { get; set; }
        public bool HasDisconnectedPerSession { get; set; }

        public string ManikinName { get; set; }
        public LimitsSettingsModel Limits { get; set; }
        /// <summary>
        /// Also skipped by the serializer, so tips are lost on a round trip and must be set again
        /// after loading.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ImprovementTip> Tips { get; set; }

        /// <summary>
        /// Each instance gets its own containers. Replacing one through its setter swaps the whole
        /// series for anything that reads this model afterwards.
        /// </summary>
        public AsyncSafeChartData CompressionsChartDataToDraw { get; set; } = new AsyncSafeChartData();
        public AsyncSafeChartData CompressionsChartRowData { get; set; } = new AsyncSafeChartData();
        public IAxisData PausesAxisData { get; set; } = new AxisData();
        public IAxisData HandPositionAxisData { get; set; } = new AxisData();
        public AsyncSafeChartData CompressionRateChartData { get; set; } = new AsyncSafeChartData();

        public AsyncSafeChartData VentilationsChartData { get; set; } = new AsyncSafeChartData();
        public AsyncSafeChartData VentilationRateChartData { get; set; } = new AsyncSafeChartData();
    }
}
