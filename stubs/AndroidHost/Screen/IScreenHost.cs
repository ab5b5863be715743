// Stand-in for the phone itself (no Android here): what the terminal screen asks of the host that runs the app.
namespace AndroidHost
{
    public interface IScreenHost
    {
        // The Android back key.
        void Back();

        // The platform's Bluetooth and location switches.
        void Bluetooth(bool on);

        void Location(bool on);
    }
}
