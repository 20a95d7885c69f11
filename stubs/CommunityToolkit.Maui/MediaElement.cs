// Stand-in for CommunityToolkit.Maui.Views.MediaElement: playing appends the media's bytes (a file, or an
// http URL downloaded) to Stubs.DeviceScreenFiles.SpeakerFile, then ends after the media's duration.
using Stubs;

namespace CommunityToolkit.Maui.Core.Primitives
{
    /// <summary>
    /// Unlike the toolkit's enum, there are no Buffering or Paused states, and this stub has no
    /// Pause.
    /// </summary>
    public enum MediaElementState { None, Opening, Playing, Stopped, Failed }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core.Primitives;

    /// <summary>Where the media comes from: a file path or an http(s) URL.</summary>
    public class MediaSource
    {
        public string Location { get; init; }

        public static implicit operator MediaSource(string location) => location == null ? null : new MediaSource { Location = location };

        public override string ToString() => Location;
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement),
            propertyChanged: (b, o, n) => { if (n != null && ((MediaElement)b).ShouldAutoPlay) ((MediaElement)b).Play(); });
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(double), typeof(MediaElement), 1.0);
        public static readonly BindableProperty ShouldAutoPlayProperty = BindableProperty.Create(nameof(ShouldAutoPlay), typeof(bool), typeof(MediaElement), false);

        static readonly HttpClient http = new();
        CancellationTokenSource playing;

        public MediaSource Source { get => (MediaSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public double Speed { get => (double)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }
        public bool ShouldAutoPlay { get => (bool)GetValue(ShouldAutoPlayProperty); set => SetValue(ShouldAutoPlayProperty, value); }
        public MediaElementState CurrentState { get; private set; }

        public event EventHandler MediaEnded;

        public void Play()
        {
            // Play always restarts from the beginning, unlike the toolkit's MediaElement, which
            // resumes from its current position.
            Stop();
            if (Source?.Location is not { } location) return;
            var cts = playing = new CancellationTokenSource();
            var speed = Speed > 0 ? Speed : 1;
            CurrentState = MediaElementState.Opening;
            _ = Task.Run(async () =>
            {
                try
                {
                    var bytes = location.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                        ? await http.GetByteArrayAsync(location, cts.Token)
                        : await File.ReadAllBytesAsync(location, cts.Token);
                    Directory.CreateDirectory(DeviceScreen.OutputFolder);
                    lock (http) File.AppendAllBytes(DeviceScreenFiles.SpeakerFile, bytes);
                    CurrentState = MediaElementState.Playing;
                    await Task.Delay(TimeSpan.FromSeconds(WavSeconds(bytes) / speed), cts.Token);
                    CurrentState = MediaElementState.Stopped;
                    MediaEnded?.Invoke(this, EventArgs.Empty);
                }
                catch (OperationCanceledException) { }
                catch (Exception)
                {
                    // A failure only sets the state; the toolkit's MediaElement also raises
                    // MediaFailed, which this stub does not have.
                    CurrentState = MediaElementState.Failed;
                }
            });
        }

        public void Stop()
        {
            playing?.Cancel();
            playing = null;
            CurrentState = MediaElementState.Stopped;
        }

        /// <summary>Length of a RIFF/WAVE file from its fmt byte rate and data size; other media count as 1 s.</summary>
        static double WavSeconds(byte[] b)
        {
            if (b.Length < 12 || BitConverter.ToInt32(b, 0) != 0x46464952 || BitConverter.ToInt32(b, 8) != 0x45564157) return 1;
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                int id = BitConverter.ToInt32(b, pos), size = BitConverter.ToInt32(b, pos + 4);
                if (id == 0x20746d66 && pos + 16 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);      // "fmt "
                if (id == 0x61746164) return byteRate > 0 ? Math.Min(size, b.Length - pos - 8) / (double)byteRate : 1; // "data"
                pos += 8 + size + (size & 1);
            }
            return 1;
        }
    }
}
