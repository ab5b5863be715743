/*
 * Abstract base that gives every derived event model a settable StartTime value.
 */
namespace CPRMeter.Models.Events
{
    public abstract class BaseEventModel
    {
        public long StartTime { get; set; }
    }
}
