using Zalrevel.Events.Models.Enums;

namespace CPRMeter.Helpers
{
    /// <summary>
    /// The app's own analytics interactions, expressed as the event model's interaction types.
    /// </summary>
    public static class AnalyticInteractionType
    {
        public const InteractionType HelpLinkClicked = InteractionType.Touch;
        public const InteractionType FirmwareUpdateFailed = InteractionType.Observation;
    }
}
