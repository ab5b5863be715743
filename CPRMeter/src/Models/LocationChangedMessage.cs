/*
 * Message type with no payload; its type alone signals the event.
 */
namespace CPRMeter.Models
{
    public class LocationChangedMessage
    {
        public LocationChangedMessage()
        {
        }
    }
}
