/*
 * Two string event identifiers, held as constants so every use shares the same text.
 */
namespace CPRMeter.Constants
{
    public static class SSJConstants
    {
        public const string HandPositionGoodPercentEventId = "hand_position_good_percent";
        public const string FirstEventStartTimeEventId = "manikin_start_time_event_id";
    }
}
