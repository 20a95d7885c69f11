// Stand-in: what the phone's screen shows beside the window's pages (popups, alerts, action
// sheets, toasts) and what its hardware gives next (microphone WAV, camera photo). The Device
// (stubs/Device) reads and answers these; the popup, alert and toast stand-ins fill them.
using System.Collections.ObjectModel;

namespace Stubs;

public static class DeviceScreen
{
    /// <summary>Open popups, topmost last. Content is the popup's root view.</summary>
    public static ObservableCollection<Overlay> Overlays { get; } = new();

    /// <summary>Open alerts and action sheets, topmost last.</summary>
    public static ObservableCollection<Dialog> Dialogs { get; } = new();

    /// <summary>Toasts and snackbars shown, newest last.</summary>
    public static List<string> Toasts { get; } = new();

    /// <summary>WAV file (16 kHz mono PCM) the microphone hears next; a transcript file beside it (same name, .txt) is what recognition returns.</summary>
    public static string MicrophoneFile { get; set; }

    /// <summary>Image file the camera or album gives next; null means the user cancels.</summary>
    public static string PhotoFile { get; set; }

    /// <summary>Folder where the speaker, the gallery and downloads write their files.</summary>
    public static string OutputFolder { get; set; } = Path.Combine(Path.GetTempPath(), "student-device");

    public static event Action Changed;

    public static void RaiseChanged() => Changed?.Invoke();

    public static void ShowToast(string text)
    {
        lock (Toasts) Toasts.Add(text);
        RaiseChanged();
    }
}

/// <summary>A popup on top of the page: its content and how to close it.</summary>
public class Overlay
{
    public object Owner { get; init; }
    public Microsoft.Maui.Controls.View Content { get; init; }
    public Action Close { get; init; }
}

/// <summary>An alert or action sheet waiting for one of its buttons.</summary>
public class Dialog
{
    public string Title { get; init; }
    public string Message { get; init; }
    public IReadOnlyList<string> Buttons { get; init; }
    /// <summary>Answers with the tapped button's index; the dialog then leaves the screen.</summary>
    public Action<int> Answer { get; init; }
}

public static partial class DeviceScreenFiles
{
    /// <summary>The speaker: everything played (AudioTrack PCM, MediaElement media) is appended here.</summary>
    public static string SpeakerFile => Path.Combine(DeviceScreen.OutputFolder, "speaker.pcm");

    /// <summary>The gallery folder where saved photos land.</summary>
    public static string GalleryFolder => Path.Combine(DeviceScreen.OutputFolder, "gallery");
}
