// Stand-in for Zalrevel.Events.Models (not served here): the enums the app's analytics calls name.
namespace Zalrevel.Events.Models.Enums
{
    public enum EventType
    {
        UserInteraction,
        ApplicationSessionStart,
        TrainingSessionEnd,
        ManikinConnected,
        ManikinDisconnect,
        Pattern,
        Popup,
        Info
    }

    public enum InteractionType
    {
        Action,
        Touch,
        VIEWED,
        SELECTED,
        SWIPE,
        NAVIGATION,
        Appear,
        RequestFulfilled,
        Observation
    }

    public enum DeviceType
    {
        Unknown,
        MobilePhone
    }
}
