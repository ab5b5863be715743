/*
 * Dialog outcomes with explicit values 0 to 11. Cancel is 0, so an unset result reads as Cancel.
 */
namespace CPRMeter.Enums
{
    public enum DialogResult
    {
        Cancel = 0,
        Ok = 1,
        Yes = 2,
        No = 3,
        Continue = 4,
        Back = 5,
        OnGoToPhoneSettings = 6,
        Deny = 7,
        Allow = 8,
        Next = 9,
        Download = 10,
        Connect = 11,
    }
}
