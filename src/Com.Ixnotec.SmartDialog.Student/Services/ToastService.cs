/*
 * Shows short messages as toasts or snackbars. Each one is posted to the main thread and shown
 * there, so callers may call from any thread and do not wait for it to appear.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Com.Ixnotec.SmartDialog.Student.Core;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class ToastService : IToastService
    {
        public void ShowNormal(string message) => Show(Toast.Make(message, ToastDuration.Short));

        /// <summary>
        /// Errors use the long toast duration, so they stay on screen longer than normal messages.
        /// </summary>
        public void ShowError(string message) => Show(Toast.Make(message, ToastDuration.Long));

        /// <summary>
        /// Custom styling goes through a snackbar shown for 2 seconds, or 4 seconds when shortDur
        /// is false.
        /// </summary>
        public void ShowCustom(string message, SnackbarOptions options, bool shortDur = true) =>
            MainThread.BeginInvokeOnMainThread(async () =>
                await Snackbar.Make(message, duration: TimeSpan.FromSeconds(shortDur ? 2 : 4), visualOptions: options).Show());

        private void Show(IToast toast)
        {
            MainThread.BeginInvokeOnMainThread(async () => await toast.Show());
        }
    }
}
