/*
 * Three session states numbered from 1; zero matches none of them.
 */
namespace CPRMeter.Enums
{
    public enum SessionState
    {
        Download = 1,
        Importing = 2,
        Imported = 3
    }
}
