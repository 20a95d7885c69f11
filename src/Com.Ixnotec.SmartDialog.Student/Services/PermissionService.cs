using Microsoft.Maui.ApplicationModel;
using Com.Ixnotec.SmartDialog.Student.Core;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class PermissionService : IPermissionService
{
    /// <summary>
    /// delayAfterGranted is in milliseconds and applies only when this call itself obtained the
    /// grant. An already-granted permission returns immediately.
    /// </summary>
    public async Task<bool> CheckAndRequestPermission<T>(string message, int delayAfterGranted = 0) where T : Permissions.BasePermission, new()
    {
#if ANDROID
        var status = await Permissions.CheckStatusAsync<T>();
        if (status != PermissionStatus.Granted)
        {
            // Explains the request to the user before the system prompt. The button text is 确定.
            await AppService.GetService<IAlertService>().DisplayAlertAsync("", message, "确定");

            status = await Permissions.RequestAsync<T>();

            if (status != PermissionStatus.Granted)
            {
                return false;
            }

            if (delayAfterGranted > 0)
            {
                await Task.Delay(delayAfterGranted);
            }
        }
#endif
        // Without a system permission prompt (this build's host), the permission counts as granted.
        return true;
    }
}
