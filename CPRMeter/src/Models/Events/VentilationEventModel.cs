namespace CPRMeter.Models.Events
{
    /// <summary>
    /// One ventilation of a session; StartTime in ms from the session start.
    /// </summary>
    public class VentilationEventModel : BaseEventModel
    {
    }
}
