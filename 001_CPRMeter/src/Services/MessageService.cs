using System.Linq;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Xamarin.Forms;

namespace CPRMeter.Services
{
    /// <summary>
    /// Shows the text as an alert on the page on top (modal first). Both lengths look the same.
    /// </summary>
    public class MessageService : IMessage
    {
        public void LongAlert(string message)
        {
            Show(message);
        }

        public void ShortAlert(string message)
        {
            Show(message);
        }

        private static void Show(string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var mainPage = Application.Current?.MainPage;
                if (mainPage == null)
                    return;

                var page = mainPage.Navigation.ModalStack.LastOrDefault()
                    ?? mainPage.Navigation.NavigationStack.LastOrDefault()
                    ?? mainPage;
                await page.DisplayAlert(string.Empty, message, I18N.Current["ok"]);
            });
        }
    }
}
