/*
 * Three results. Help is 0, so an unset value reads as Help.
 */
namespace CPRMeter.Enums
{
    public enum PasswordResult
    {
        Help = 0,
        Export = 1,
        Cancel = 2
    }
}
