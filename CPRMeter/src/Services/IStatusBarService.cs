/*
 * Contract with two calls, one to hide the status bar and one to show it.
 */
using CPRMeter.Enums;
using Xamarin.Forms;

namespace CPRMeter.Services
{
    public interface IStatusBarService
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
