// Stand-in for android.media: the microphone (AudioRecord) hears the WAV file named by
// Stubs.DeviceScreen.MicrophoneFile; the speaker (AudioTrack) appends what it plays to the speaker file.
// Both run at the real-time pace of their sample rate.
using System.Diagnostics;

namespace Android.Media
{
    public enum AudioSource { Default = 0, Mic = 1 }
    public enum ChannelIn { Mono = 16 }
    public enum ChannelOut { Mono = 4 }
    public enum Encoding { Pcm16bit = 2, PcmS16bit = 2 }
    public enum State { Uninitialized = 0, Initialized = 1 }
    public enum RecordState { Stopped = 1, Recording = 3 }
    public enum PlayState { Stopped = 1, Paused = 2, Playing = 3 }
    public enum Stream { Music = 3 }
    public enum AudioTrackMode { Static = 0, Stream = 1 }

    public class AudioRecord : Java.Lang.Object
    {
        private const int ErrorInvalidOperation = -3;
        private readonly int _bytesPerSecond;
        private byte[] _pcm = Array.Empty<byte>();
        private int _position;
        private readonly Stopwatch _clock = new();

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            // Only the sample rate is used; source, channel, encoding and buffer size are ignored
            // and the data is taken as 16-bit mono, whereas Android checks them and leaves an
            // unsupported setup uninitialized.
            _bytesPerSecond = sampleRateInHz * 2;
        }

        public State State { get; private set; } = State.Initialized;
        public RecordState RecordingState { get; private set; } = RecordState.Stopped;

        /// <summary>Starts hearing the microphone file from its first sample; no file is silence that never comes.</summary>
        public void StartRecording()
        {
            if (State != State.Initialized) throw new Java.Lang.Exception("startRecording() called on an uninitialized AudioRecord.");
            var file = Stubs.DeviceScreen.MicrophoneFile;
            _pcm = file != null && System.IO.File.Exists(file) ? WavData(System.IO.File.ReadAllBytes(file)) : Array.Empty<byte>();
            _position = 0;
            _clock.Restart();
            RecordingState = RecordState.Recording;
        }

        /// <summary>Blocks until the bytes have been "spoken"; returns 0 once the file is used up.</summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (State != State.Initialized) return ErrorInvalidOperation;
            if (RecordingState != RecordState.Recording) return 0;
            var n = System.Math.Min(sizeInBytes, _pcm.Length - _position);
            if (n <= 0) return 0;
            var due = TimeSpan.FromSeconds((double)(_position + n) / _bytesPerSecond) - _clock.Elapsed;
            if (due > TimeSpan.Zero) System.Threading.Thread.Sleep(due);
            Buffer.BlockCopy(_pcm, _position, audioData, offsetInBytes, n);
            _position += n;
            return n;
        }

        public void Stop() => RecordingState = RecordState.Stopped;

        public void Release()
        {
            Stop();
            State = State.Uninitialized;
        }

        /// <summary>The samples of a WAV file (its "data" chunk); a file without a RIFF header is taken as raw PCM.</summary>
        private static byte[] WavData(byte[] file)
        {
            if (file.Length < 12 || System.Text.Encoding.ASCII.GetString(file, 0, 4) != "RIFF") return file;
            var pos = 12;
            while (pos + 8 <= file.Length)
            {
                var id = System.Text.Encoding.ASCII.GetString(file, pos, 4);
                var size = BitConverter.ToInt32(file, pos + 4);
                if (id == "data") return file.AsSpan(pos + 8, System.Math.Min(size, file.Length - pos - 8)).ToArray();
                pos += 8 + size + (size & 1);
            }
            return Array.Empty<byte>();
        }
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public Stream LegacyStreamType { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes _attributes = new();
            public Builder SetLegacyStreamType(Stream streamType) { _attributes.LegacyStreamType = streamType; return this; }
            public AudioAttributes Build() => _attributes;
        }
    }

    public class AudioFormat : Java.Lang.Object
    {
        public int SampleRate { get; private set; } = 16000;
        public ChannelOut ChannelMask { get; private set; } = ChannelOut.Mono;
        public Encoding Encoding { get; private set; } = Encoding.Pcm16bit;

        public class Builder : Java.Lang.Object
        {
            private readonly AudioFormat _format = new();
            public Builder SetSampleRate(int sampleRate) { _format.SampleRate = sampleRate; return this; }
            public Builder SetChannelMask(ChannelOut channelMask) { _format.ChannelMask = channelMask; return this; }
            public Builder SetEncoding(Encoding encoding) { _format.Encoding = encoding; return this; }
            public AudioFormat Build() => _format;
        }
    }

    public class AudioTrack : Java.Lang.Object
    {
        private const int ErrorInvalidOperation = -3;
        private static readonly object SpeakerLock = new();
        private readonly int _bytesPerSecond;
        private readonly int _bufferSize;
        private readonly Stopwatch _clock = new();
        private long _played;

        private AudioTrack(AudioFormat format, int bufferSizeInBytes)
        {
            // Two bytes per sample are assumed whatever the channel mask and encoding, unlike
            // Android, which paces by the real frame size.
            _bytesPerSecond = format.SampleRate * 2;
            _bufferSize = bufferSizeInBytes;
        }

        /// <summary>100 ms of 16-bit mono samples.</summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat)
            => sampleRateInHz / 10 * 2;

        public State State { get; private set; } = State.Initialized;
        public PlayState PlayState { get; private set; } = PlayState.Stopped;

        public void Play()
        {
            if (State != State.Initialized) throw new Java.Lang.Exception("play() called on uninitialized AudioTrack.");
            PlayState = PlayState.Playing;
            _played = 0;
            _clock.Restart();
        }

        /// <summary>Appends the samples to the speaker file; while playing it blocks once a buffer's worth is ahead of real time.</summary>
        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (State != State.Initialized) return ErrorInvalidOperation;
            var file = Stubs.DeviceScreenFiles.SpeakerFile;
            lock (SpeakerLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using var stream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                stream.Write(audioData, offsetInBytes, sizeInBytes);
            }
            if (PlayState == PlayState.Playing)
            {
                _played += sizeInBytes;
                var due = TimeSpan.FromSeconds((double)(_played - _bufferSize) / _bytesPerSecond) - _clock.Elapsed;
                if (due > TimeSpan.Zero) System.Threading.Thread.Sleep(due);
            }
            return sizeInBytes;
        }

        public void Pause() { if (PlayState == PlayState.Playing) PlayState = PlayState.Paused; }
        public void Stop() => PlayState = PlayState.Stopped;
        /// <summary>Nothing waits in a buffer: written samples are already in the speaker file.</summary>
        public void Flush() { }

        public void Release()
        {
            Stop();
            State = State.Uninitialized;
        }

        public class Builder : Java.Lang.Object
        {
            private AudioFormat _format = new();
            private int _bufferSize = 3200;
            /// <summary>
            /// Attributes are dropped here, while Android uses them to choose how the sound is
            /// routed.
            /// </summary>
            public Builder SetAudioAttributes(AudioAttributes attributes) => this;
            public Builder SetAudioFormat(AudioFormat format) { _format = format; return this; }
            public Builder SetBufferSizeInBytes(int bufferSizeInBytes) { _bufferSize = bufferSizeInBytes; return this; }
            /// <summary>
            /// Static mode is treated like streaming here, while on Android a static track takes
            /// its data before Play.
            /// </summary>
            public Builder SetTransferMode(AudioTrackMode mode) => this;
            public AudioTrack Build() => new(_format, _bufferSize);
        }
    }
}

namespace Android.Media.Midi
{
    public abstract class MidiDeviceService : Java.Lang.Object { }
}
