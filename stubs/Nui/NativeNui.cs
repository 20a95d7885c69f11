// Stand-in for the Aliyun NUI speech SDK (com.alibaba.idst.nui): recognition pulls the microphone through
// the callback and answers with the transcript file beside the microphone's WAV; synthesis returns PCM
// whose length grows with the text. Callbacks come on the SDK's own background thread.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content;

namespace Com.Alibaba.Idst.Nui
{
    public class Constants
    {
        public enum ModeType { ModeTts = 4 }
        public enum VadMode { TypeP2t = 0 }
        public enum LogLevel { LogLevelWarning = 3 }
        public enum AudioState { StateOpen = 0, StatePause = 1, StateClose = 2 }
        public enum NuiEvent { EventAsrPartialResult = 3, EventAsrResult = 4, EventAsrError = 6, EventMicError = 7 }
        public enum NuiVprEvent { }
    }

    /// <summary>The TTS events (a Java enum, so a class with one instance a value, as the binding file expects).</summary>
    public sealed class NativeTtsCallbackTtsEvent : Java.Lang.Object
    {
        private readonly string _name;
        private NativeTtsCallbackTtsEvent(string name) { _name = name; }
        public static NativeTtsCallbackTtsEvent TtsEventStart { get; } = new("TTS_EVENT_START");
        public static NativeTtsCallbackTtsEvent TtsEventEnd { get; } = new("TTS_EVENT_END");
        public static NativeTtsCallbackTtsEvent TtsEventCancel { get; } = new("TTS_EVENT_CANCEL");
        public static NativeTtsCallbackTtsEvent TtsEventPause { get; } = new("TTS_EVENT_PAUSE");
        public static NativeTtsCallbackTtsEvent TtsEventResume { get; } = new("TTS_EVENT_RESUME");
        public static NativeTtsCallbackTtsEvent TtsEventError { get; } = new("TTS_EVENT_ERROR");
        public override string ToString() => _name;
    }

    public interface INativeNuiCallback : Android.Runtime.IJavaObject
    {
        void OnNuiAudioStateChanged(Constants.AudioState state);
        int OnNuiNeedAudioData(byte[] buffer, int len);
        void OnNuiAudioRMSChanged(float val);
        void OnNuiEventCallback(Constants.NuiEvent nuiEvent, int resultCode, int arg2, KwsResult kwsResult, AsrResult asrResult);
        void OnNuiVprEventCallback(Constants.NuiVprEvent nuiVprEvent);
    }

    public class AsrResult : Java.Lang.Object
    {
        /// <summary>The recognition answer as JSON: {"header":{"status":20000000,...},"payload":{"result":TEXT,"duration":MS}}.</summary>
        public string ResultContent { get; init; }
        public bool Finish { get; init; }
        public int ResultCode { get; init; }
    }

    public class KwsResult : Java.Lang.Object { }

    public static class CommonUtils
    {
        public static string GetModelPath(Context context) => Path.Combine(context.FilesDir.AbsolutePath, "nui_workspace");

        /// <summary>The workspace the SDK reads its model resources from; no assets to unpack here.</summary>
        public static bool CopyAssetsData(Context context) => Directory.CreateDirectory(GetModelPath(context)).Exists;
    }

    public class NativeNui : Java.Lang.Object
    {
        // Result codes as the SDK gives them: 0 is success, codes above 10000 are errors.
        private const int Success = 0;
        private const int ErrorInvalidParams = 240003;
        private const int ErrorNotInitialized = 240005;
        private const int ErrorNotStarted = 240010;
        private const int ErrorBusy = 240070;
        private const int ErrorMic = 240063;
        private const int ErrorNoSpeech = 240068;
        private const int ErrorTtsText = 144003;

        private const int SampleRate = 16000;
        private const int FrameBytes = 640; // 20 ms of 16 kHz 16-bit mono

        private readonly object _lock = new();
        private INativeNuiCallback _asr;
        private Thread _dialog;
        private volatile bool _stopDialog;

        private INativeTtsCallback _tts;
        private Thread _synthesis;
        private volatile bool _cancelTts;
        private readonly Dictionary<string, string> _ttsParams = new();

        public NativeNui() { }
        /// <summary>
        /// The mode is ignored, so one object serves both recognition and synthesis; the real SDK
        /// builds an instance for the given mode.
        /// </summary>
        public NativeNui(Constants.ModeType mode) { }

        #region Recognition

        /// <summary>
        /// Only checks that parameters is not empty, and ignores level and saveLog. The real SDK
        /// reads its JSON settings here (app key, token, service URL, workspace) and fails on bad
        /// values.
        /// </summary>
        public int Initialize(INativeNuiCallback callback, string parameters, Constants.LogLevel level, bool saveLog)
        {
            if (string.IsNullOrEmpty(parameters)) return ErrorInvalidParams;
            _asr = callback;
            return Success;
        }

        /// <summary>
        /// The string is never read, and the call succeeds once Initialize has run; the real SDK
        /// applies the parameters.
        /// </summary>
        public int SetParams(string parameters) => _asr == null ? ErrorNotInitialized : Success;

        /// <summary>Opens the audio and keeps pulling it until StopDialog; the answer follows as an event.</summary>
        public int StartDialog(Constants.VadMode vadMode, string dialogParams)
        {
            // vadMode and dialogParams are ignored. The microphone file is read at start, so
            // changing it during the dialog does not change this run's answer.
            lock (_lock)
            {
                if (_asr == null) return ErrorNotInitialized;
                if (_dialog != null) return ErrorBusy;
                _stopDialog = false;
                var callback = _asr;
                var microphoneFile = Stubs.DeviceScreen.MicrophoneFile;
                _dialog = new Thread(() => RunDialog(callback, microphoneFile)) { IsBackground = true, Name = "nui-dialog" };
                _dialog.Start();
            }
            return Success;
        }

        public int StopDialog()
        {
            lock (_lock)
            {
                if (_dialog == null) return ErrorNotStarted;
                _stopDialog = true;
            }
            return Success;
        }

        public int Release()
        {
            var callback = _asr;
            if (callback == null) return ErrorNotInitialized;
            Thread dialog;
            lock (_lock)
            {
                _stopDialog = true;
                dialog = _dialog;
            }
            if (dialog != null && dialog != Thread.CurrentThread) dialog.Join();
            callback.OnNuiAudioStateChanged(Constants.AudioState.StateClose);
            _asr = null;
            return Success;
        }

        private void RunDialog(INativeNuiCallback callback, string microphoneFile)
        {
            callback.OnNuiAudioStateChanged(Constants.AudioState.StateOpen);
            var buffer = new byte[FrameBytes];
            long heard = 0;
            var micError = false;
            while (!_stopDialog)
            {
                var n = callback.OnNuiNeedAudioData(buffer, buffer.Length);
                if (n < 0) { micError = true; break; }
                if (n == 0) { Thread.Sleep(20); continue; }
                heard += n;
                callback.OnNuiAudioRMSChanged(Decibels(buffer, n));
            }
            callback.OnNuiAudioStateChanged(Constants.AudioState.StatePause);
            lock (_lock) _dialog = null;

            if (micError)
            {
                callback.OnNuiEventCallback(Constants.NuiEvent.EventMicError, ErrorMic, 0, null, new AsrResult { ResultCode = ErrorMic, Finish = true });
                return;
            }
            var transcript = microphoneFile == null ? null : Path.ChangeExtension(microphoneFile, ".txt");
            // The pulled bytes count only as "something was heard": their content never shapes the
            // text, unlike real recognition, which transcribes the audio itself.
            var text = heard > 0 && transcript != null && File.Exists(transcript) ? File.ReadAllText(transcript).Trim() : "";
            if (text.Length == 0)
            {
                callback.OnNuiEventCallback(Constants.NuiEvent.EventAsrError, ErrorNoSpeech, 0, null, new AsrResult { ResultCode = ErrorNoSpeech, Finish = true });
                return;
            }
            var answer = new JsonObject
            {
                ["header"] = new JsonObject
                {
                    ["namespace"] = "SpeechRecognizer",
                    ["name"] = "RecognitionCompleted",
                    ["status"] = 20000000,
                    ["status_text"] = "Gateway:SUCCESS:Success.",
                    ["task_id"] = Guid.NewGuid().ToString("N"),
                },
                ["payload"] = new JsonObject { ["result"] = text, ["duration"] = heard * 1000 / (SampleRate * 2) },
            };
            var json = answer.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            callback.OnNuiEventCallback(Constants.NuiEvent.EventAsrResult, Success, 0, null, new AsrResult { ResultContent = json, ResultCode = Success, Finish = true });
        }

        /// <summary>Loudness of 16-bit samples: 20·log10(RMS), 0 for silence up to about 90 at full scale.</summary>
        private static float Decibels(byte[] pcm, int length)
        {
            var count = length / 2;
            if (count == 0) return 0;
            double sum = 0;
            for (var i = 0; i < count; i++)
            {
                double s = BitConverter.ToInt16(pcm, i * 2);
                sum += s * s;
            }
            var rms = System.Math.Sqrt(sum / count);
            return rms < 1 ? 0 : (float)(20 * System.Math.Log10(rms));
        }

        #endregion

        #region Synthesis

        public int Tts_initialize(INativeTtsCallback callback, string parameters, Constants.LogLevel level, bool saveLog)
        {
            if (string.IsNullOrEmpty(parameters)) return ErrorInvalidParams;
            _tts = callback;
            return Success;
        }

        public int SetparamTts(string param, string value)
        {
            lock (_ttsParams) _ttsParams[param] = value;
            return Success;
        }

        public string GetparamTts(string param)
        {
            lock (_ttsParams) return _ttsParams.TryGetValue(param, out var value) ? value : "";
        }

        public int GetUtf8CharsNum(string text) => text.EnumerateRunes().Count();

        /// <summary>Starts one synthesis, cancelling one still running; audio and events follow on a background thread.</summary>
        public int StartTts(string priority, string taskId, string text)
        {
            var callback = _tts;
            if (callback == null) return ErrorNotInitialized;
            StopSynthesis();
            _cancelTts = false;
            // logcat line, so the Device's console shows which voice speaks
            Console.WriteLine($"I/NUI: tts font_name={GetparamTts("font_name")} speed_level={GetparamTts("speed_level")}");
            var speed = double.TryParse(GetparamTts("speed_level"), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s > 0 ? s : 1.0;
            _synthesis = new Thread(() => RunTts(callback, taskId, text, speed)) { IsBackground = true, Name = "nui-tts" };
            _synthesis.Start();
            return Success;
        }

        public int CancelTts(string taskId)
        {
            _cancelTts = true;
            return Success;
        }

        public int Tts_release()
        {
            if (_tts == null) return ErrorNotInitialized;
            StopSynthesis();
            _tts = null;
            return Success;
        }

        private void StopSynthesis()
        {
            var running = _synthesis;
            if (running == null || running == Thread.CurrentThread) return;
            _cancelTts = true;
            running.Join();
        }

        /// <summary>0.06 s of a soft 440 Hz tone per character (at speed 1), sent in 100 ms chunks.</summary>
        private void RunTts(INativeTtsCallback callback, string taskId, string text, double speed)
        {
            callback.OnTtsEventCallback(NativeTtsCallbackTtsEvent.TtsEventStart, taskId, Success);
            if (string.IsNullOrWhiteSpace(text))
            {
                SetparamTts("error_msg", "text is empty");
                callback.OnTtsEventCallback(NativeTtsCallbackTtsEvent.TtsEventError, taskId, ErrorTtsText);
                return;
            }
            var samples = (int)(SampleRate * 0.06 * GetUtf8CharsNum(text) / speed);
            var chunkSamples = SampleRate / 10;
            for (var start = 0; start < samples; start += chunkSamples)
            {
                if (_cancelTts)
                {
                    callback.OnTtsEventCallback(NativeTtsCallbackTtsEvent.TtsEventCancel, taskId, Success);
                    return;
                }
                var count = System.Math.Min(chunkSamples, samples - start);
                var chunk = new byte[count * 2];
                for (var i = 0; i < count; i++)
                {
                    var value = (short)(3000 * System.Math.Sin(2 * System.Math.PI * 440 * (start + i) / SampleRate));
                    chunk[i * 2] = (byte)value;
                    chunk[i * 2 + 1] = (byte)(value >> 8);
                }
                callback.OnTtsDataCallback("", 0, chunk);
            }
            callback.OnTtsEventCallback(NativeTtsCallbackTtsEvent.TtsEventEnd, taskId, Success);
        }

        #endregion
    }
}
