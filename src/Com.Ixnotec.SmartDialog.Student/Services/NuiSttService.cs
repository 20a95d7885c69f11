/*
 * Records microphone audio and turns it into text with the NUI speech SDK, optionally keeping a
 * WAV copy. Init stores the JSON config, copies model assets and initializes the SDK once.
 * StartSpeechToText creates the AudioRecord on the main thread, starts a push-to-talk dialog and
 * returns a task that the SDK callbacks complete. The SDK then drives the recorder through
 * OnNuiAudioStateChanged, pulls audio through OnNuiNeedAudioData and ends the task in
 * OnNuiEventCallback with text or an error code.
 */
using System.Text;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Com.Alibaba.Idst.Nui;
using static Com.Alibaba.Idst.Nui.Constants;
using Com.Ixnotec.SmartDialog.Student.Core;
using WavWriter = Com.Ixnotec.SmartDialog.Student.Utils.WavWriter;
using Java.IO;
using Java.Lang;
using Java.Net;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.Json;
using Exception = Java.Lang.Exception;
using Path = System.IO.Path;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class NuiSttService : Java.Lang.Object, INuiSttService, INativeNuiCallback
{
    /// <summary>
    /// Used only to size the recorder buffer: 640 * 4 = 2560 bytes, which at 16 kHz mono 16-bit
    /// (32000 bytes per second) holds 80 ms of audio.
    /// </summary>
    private const int WAVE_FRAM_SIZE = 640;
    private const int SAMPLE_RATE = 16000;

    private bool inited = false;
    /// <summary>
    /// Replaced by each StartSpeechToText and completed by the event callback, by a failed start or
    /// by Release.
    /// </summary>
    private TaskCompletionSource<NuiResult> completionSource;
    private Action<float> volumeChanged;

    private AudioRecord mAudioRecorder;
    private string outputFilePath = null;
    private WavWriter _wavWriter;
    private NativeNui nui_instance = new NativeNui();
    private JObject config;

    public void OnNuiAudioRMSChanged(float val)
    {
        volumeChanged?.Invoke(val);
    }

    public void OnNuiAudioStateChanged(AudioState state)
    {
        // StartRecording relies on StartSpeechToText having created mAudioRecorder before the SDK
        // opens audio.
        if (state == AudioState.StateOpen)
        {
            mAudioRecorder.StartRecording();
        }
        else if (state == AudioState.StateClose || state == AudioState.StatePause)
        {
            if (state == AudioState.StateClose)
            {
                mAudioRecorder?.Release();
            }
            else if (state == AudioState.StatePause)
            {
                mAudioRecorder.Stop();
            }
        }
    }

    public void OnNuiEventCallback(NuiEvent nuiEvent, int resultCode, int arg2, KwsResult kwsResult, AsrResult asrResult)
    {
        if (nuiEvent == NuiEvent.EventAsrResult)
        {
            // The WAV file is closed before the task completes, so the recording is whole.
            _wavWriter?.Dispose();
            _wavWriter = null;
            completionSource?.SetResult(new NuiResult { ResultData = asrResult.ResultContent });
            // Cleared so a later audio request does not open a new writer on the finished file's
            // path.
            outputFilePath = null;
        }
        else if (nuiEvent == NuiEvent.EventAsrPartialResult)
        {
            //这里短句识别，会主动回调，流程为：VAD_START，...PartialResult..，VAD_END,Result。appkey开启了智能分句，不会有PartialResult回调。
        }
        else if (nuiEvent == NuiEvent.EventAsrError)
        {
            _wavWriter?.Dispose();
            _wavWriter = null;
            outputFilePath = null;
            // Recognition and microphone errors complete the task with the SDK result code and
            // empty text instead of faulting it, so callers must check ErrorCode.
            completionSource?.SetResult(new NuiResult
            {
                ErrorCode = asrResult.ResultCode,
                ResultData = "",
            });
        }
        else if (nuiEvent == NuiEvent.EventMicError)
        {
            _wavWriter?.Dispose();
            _wavWriter = null;
            outputFilePath = null;
            completionSource?.SetResult(new NuiResult
            {
                ErrorCode = asrResult.ResultCode,
                ResultData = "",
            });
        }
    }

    public int OnNuiNeedAudioData(byte[] buffer, int len)
    {
        if (mAudioRecorder.State != State.Initialized)
        {
            return -1;
        }

        // Read returns the number of bytes actually filled, at most len; that count goes back to
        // the SDK and limits the WAV write, where buffer[..readSize] copies only those bytes.
        var readSize = mAudioRecorder.Read(buffer,0, len);
        // The WAV file (mono 16 kHz 16-bit, like the recorder) opens on the first audio request.
        if (_wavWriter == null && !string.IsNullOrEmpty(outputFilePath))
        {
            _wavWriter = WavWriter.Create(outputFilePath, 1, SAMPLE_RATE, 16);
        }
        if (readSize > 0)
        {
            _wavWriter?.Write(buffer[..readSize]);
        }

        return readSize;
    }

    public void OnNuiVprEventCallback(NuiVprEvent nuiVprEvent)
    {
    }

    private void CreateFilePath(string saveFileName)
    {
        var dirpath = Path.GetDirectoryName(saveFileName);
        if (!System.IO.Directory.Exists(dirpath))
            System.IO.Directory.CreateDirectory(dirpath);
    }

    /// <summary>
    /// Takes the config's "init" object, adds the device serial and the model workspace path, and
    /// serializes it without indentation for Initialize. The keys are written into the stored
    /// config object itself.
    /// </summary>
    private string GenInitParams(string workpath)
    {
        string str = "";
        try
        {
            var init = (JObject)config["init"];
            init["device_id"] = Build.Serial;
            init["workspace"] = workpath;
            str = init.ToString(Formatting.None);
        }
        catch (JSONException e1)
        {
            e1.PrintStackTrace();
        }

        return str;
    }

    private string GenParams()
    {
        string str = "";
        try
        {
            var parameters = new JSONObject();
            parameters.Put("nls_config", new JSONObject(config["nls_config"].ToString(Formatting.None)));
            parameters.Put("service_type", 0);
            str = parameters.ToString();
        }
        catch (JSONException e1)
        {
            e1.PrintStackTrace();
        }

        return str;
    }

    public bool Init(JObject config)
    {
        this.config = config;
        // config is replaced even when already initialized, so later starts read the newest
        // "process" settings while the SDK keeps its first init parameters.
        if (inited) return true;

        string modelPath = CommonUtils.GetModelPath(Platform.CurrentActivity);
        if (!CommonUtils.CopyAssetsData(Platform.CurrentActivity)) //copy assets下的资源文件到sdcard
            return false;
        int ret = nui_instance.Initialize(this, GenInitParams(modelPath), LogLevel.LogLevelWarning, false);
        if (ret == 0)
        {
            inited = true;
        }
        else
        {
            return false;
        }

        nui_instance.SetParams(GenParams());
        return true;
    }

    public void Release()
    {
        nui_instance.Release();
        mAudioRecorder = null;
        _wavWriter?.Dispose();
        _wavWriter = null;
        // A recognition still awaited ends with nothing recognised.
        completionSource?.TrySetResult(new NuiResult { ResultData = "" });
        completionSource = null;
        inited = false;
    }

    public Task<NuiResult> StartSpeechToText(string saveFileName, Action<float> volumeChangedCallback = null)
    {
        // The returned task is the recognition task, completed later by the SDK callbacks, not
        // when this lambda finishes.
        return MainThread.InvokeOnMainThreadAsync(() =>
        {
            // This must be called after Nui.init.  
            if (mAudioRecorder == null)
            {
                mAudioRecorder = new AudioRecord(AudioSource.Default, SAMPLE_RATE, ChannelIn.Mono, Android.Media.Encoding.Pcm16bit,
                    WAVE_FRAM_SIZE * 4);
                System.Threading.Thread.Sleep(50);
            }

            var parameters = "{}";
            try
            {
                if (config["process"].Type != JTokenType.Null)
                {
                    parameters = config["process"].ToString(Formatting.None);
                }
            }
            catch (JSONException e1)
            {
                e1.PrintStackTrace();
            }

            if (!string.IsNullOrEmpty(saveFileName))
            {
                outputFilePath = saveFileName;
                CreateFilePath(outputFilePath);
            }

            completionSource = new TaskCompletionSource<NuiResult>();
            int ret = nui_instance.StartDialog(Com.Alibaba.Idst.Nui.Constants.VadMode.TypeP2t, parameters);
            // A start code above 10000 completes the task at once with that code and ResultData
            // "start", and clears the path so no WAV file is opened.
            if (ret > 10000)
            {
                outputFilePath = null;
                completionSource?.SetResult(new NuiResult { ErrorCode = ret, ResultData = "start" });
            }
            volumeChanged = volumeChangedCallback;
            return completionSource.Task;
        });
    }

    public Task<bool> StopSpeechToText()
    {
        if (inited && mAudioRecorder != null)
        {
            return Task.Run(() =>
            {
                var state = mAudioRecorder.RecordingState;
                var ret = nui_instance.StopDialog();
                // True only when StopDialog returns below 10000 and the recorder was not already
                // stopped when sampled; for example, code 0 while recording gives true.
                return ret < 10000 && state != RecordState.Stopped;
            });
        }

        return Task.FromResult(false);
    }
}
