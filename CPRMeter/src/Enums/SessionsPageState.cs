/*
 * Two page states. NoSessions is 0 and is the default value.
 */
namespace CPRMeter.Enums
{
    public enum SessionsPageState
    {
        NoSessions = 0,
        HasAnySession = 1
    }
}
