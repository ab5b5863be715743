using System.Threading.Tasks;
using I18NPortable;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.Services.PermissionManager
{
    /// <summary>
    /// Asks for a permission and, when it is refused, explains in the app's own popup why it is
    /// needed.
    /// </summary>
    public class PermissionManager
    {
        public static PermissionManager Current { get; } = new PermissionManager();

        public async Task<PermissionStatus> RequestPermissionAndCustomPopupAfter<T>(T permission)
            where T : Permissions.BasePermission, new()
        {
            var status = await Permissions.RequestAsync<T>();
            if (status != PermissionStatus.Granted && Application.Current?.MainPage != null)
            {
                var strings = I18N.Current;
                await Application.Current.MainPage.DisplayAlert(strings["permissionRefusedTitle"],
                    strings["permissionRefusedDescription"], strings["ok"]);
            }

            return status;
        }
    }
}
