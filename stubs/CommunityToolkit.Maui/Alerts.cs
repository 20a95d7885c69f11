// Stand-in for CommunityToolkit.Maui.Alerts (Toast, Snackbar) and their Core types: both show their text
// through Stubs.DeviceScreen.ShowToast.
using CommunityToolkit.Maui.Core;
using Stubs;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }

    public interface ISnackbar
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
        public Microsoft.Maui.Font ActionButtonFont { get; set; }
        public double CharacterSpacing { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; init; }
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            DeviceScreen.ShowToast(Text);
            return Task.CompletedTask;
        }
    }

    public class Snackbar : ISnackbar
    {
        public string Text { get; init; }
        public string ActionButtonText { get; init; }
        public Action Action { get; init; }
        public TimeSpan Duration { get; init; }
        public SnackbarOptions VisualOptions { get; init; }

        public static ISnackbar Make(string message, Action action = null, string actionButtonText = "OK",
            TimeSpan? duration = null, SnackbarOptions visualOptions = null, IView anchor = null)
            => new Snackbar
            {
                Text = message,
                Action = action,
                ActionButtonText = actionButtonText,
                Duration = duration ?? TimeSpan.FromSeconds(3),
                VisualOptions = visualOptions ?? new SnackbarOptions()
            };

        public Task Show(CancellationToken token = default)
        {
            // Only the text reaches the screen, as a toast; the action button, Action, Duration
            // and VisualOptions go unused, unlike the toolkit's snackbar, which shows a tappable
            // action button for its duration.
            DeviceScreen.ShowToast(Text);
            return Task.CompletedTask;
        }
    }
}
