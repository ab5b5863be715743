/*
 * Three protection states. PassProtectionWithIncidentNumber is 0 and is the default value.
 */
namespace CPRMeter.Enums
{
    public enum PasswordProtectionState
    {
        PassProtectionWithIncidentNumber = 0,
        PassProtection = 1,
        Idle = 2
    }
}
