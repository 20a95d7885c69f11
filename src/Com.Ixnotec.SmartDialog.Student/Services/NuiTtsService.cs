/*
 * Synthesizes speech from text with the NUI SDK in TTS mode and can write the audio bytes to a
 * file. Init initializes the SDK once and applies each "common_config" pair as a parameter.
 * StartTextToSpeech opens the output stream, sets voice, speed and text-length mode, starts
 * synthesis and returns a task. OnTtsDataCallback appends each chunk to the open file, and
 * OnTtsEventCallback closes it and completes the task with the file path or the SDK error message.
 * Stream, path and task are single shared fields, so a new synthesis replaces those of the
 * previous one.
 */
using Android.OS;
using Android.Runtime;
using Com.Alibaba.Idst.Nui;
using static Com.Alibaba.Idst.Nui.Constants;
using Com.Ixnotec.SmartDialog.Student.Core;
using Java.IO;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.Json;
using Exception = System.Exception;
using Path = System.IO.Path;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class NuiTtsService : Java.Lang.Object, INuiTtsService, INativeTtsCallback
{
    private bool inited = false;
    private NativeNui nui_tts_instance = new NativeNui(Com.Alibaba.Idst.Nui.Constants.ModeType.ModeTts);
    private TaskCompletionSource<NuiResult> completionSource;
    private string outputFilePath = null;
    private OutputStream output_file = null;
    private JObject config;

    //NativeNui.INativeTtsCallback的实现函数
    public void OnTtsDataCallback(string info, int info_len, byte[] data)
    {
        // Chunks are dropped when no file is open, as when no save path was given.
        if (data.Length > 0 && output_file != null)
        {
            try
            {
                output_file.Write(data);
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }
        }
    }

    public void OnTtsEventCallback(NativeTtsCallbackTtsEvent @event, string task_id, int ret_code)
    {
        //合成线程内回调 注意这里的处理不要阻塞
        if (@event == NativeTtsCallbackTtsEvent.TtsEventStart)
        {
        }
        else if (@event == NativeTtsCallbackTtsEvent.TtsEventEnd)
        {
            CloseFile();
            // The task yields outputFilePath, which is null when no save path was given.
            completionSource?.SetResult(new NuiResult { ResultData = outputFilePath });
        }
        else if (@event == NativeTtsCallbackTtsEvent.TtsEventPause)
        {
            //SDK没有实现暂停功能
        }
        else if (@event == NativeTtsCallbackTtsEvent.TtsEventResume)
        {
            //SDK没有实现暂停功能
        }
        else if (@event == NativeTtsCallbackTtsEvent.TtsEventError)
        {
            CloseFile();

            // The error text is read from the SDK's error_msg parameter and paired with ret_code.
            var task_error = nui_tts_instance.GetparamTts("error_msg");
            completionSource?.SetResult(new NuiResult() { ErrorCode = ret_code, ResultData = task_error });
        }
    }

    public void OnTtsVolCallback(int vol)
    {
    }

    /// <summary>
    /// Copies the device serial and workspace path into the config's "init" object, changing that
    /// object, and serializes it compactly.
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

    private void CreateFilePath(string saveFileName)
    {
        var dirpath = Path.GetDirectoryName(saveFileName);
        if (!System.IO.Directory.Exists(dirpath))
            System.IO.Directory.CreateDirectory(dirpath);
    }

    /// <summary>
    /// Errors while closing are printed and otherwise ignored.
    /// </summary>
    private void CloseFile()
    {
        if (output_file != null)
        {
            try
            {
                output_file.Close();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }
        }
    }

    public bool Init(JObject config)
    {
        this.config = config;
        if (inited) return true;
        var modelPath = CommonUtils.GetModelPath(Platform.AppContext);
        if (!CommonUtils.CopyAssetsData(Platform.AppContext)) //copy assets下的资源文件到sdcard
            return false;

        var ret = nui_tts_instance.Tts_initialize(this, GenInitParams(modelPath), LogLevel.LogLevelWarning, true);
        if (ret != 0) return false;

        // Each pair is applied as a TTS parameter, with every value read as a string.
        var pairs = config["common_config"].ToObject<Dictionary<string, string>>();
        foreach (var (key, value) in pairs)
        {
            nui_tts_instance.SetparamTts(key, value);
        }

        if (ret == 0)
        {
            inited = true;
        }

        return true;
    }

    public void Release()
    {
        nui_tts_instance.Tts_release();
        // A synthesis still awaited ends without a file.
        completionSource?.TrySetResult(new NuiResult());
        completionSource = null;
        inited = false;
    }

    public Task<NuiResult> StartTextToSpeech(string ttsText, string voiceName, string saveFileName = null)
    {
        // Empty text or a missing Init yields a null task rather than a failed one, so callers
        // must check for null before awaiting.
        if (string.IsNullOrEmpty(ttsText)) return null;
        if (!inited) return null;

        output_file = null;
        if (!string.IsNullOrEmpty(saveFileName))
        {
            outputFilePath = saveFileName;
            try
            {
                CreateFilePath(outputFilePath);
                output_file = new FileOutputStream(outputFilePath);
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
                // Without its file the synthesis would report a path that was never written.
                return Task.FromResult(new NuiResult { ErrorCode = -1, ResultData = e.Message });
            }
        }
        else
        {
            outputFilePath = null;
        }

        //音色参数 必填 开通的发音人列表中获得
        nui_tts_instance.SetparamTts("font_name", voiceName);

        // A VoiceSpeed of 0.75 becomes 0.65; any other value, such as 1.0, is passed unchanged.
        var speed = SettingService.VoiceSpeed == 0.75 ? 0.65 : SettingService.VoiceSpeed;
        // 0.65作为最慢语速 基于底层模型限制无法实现更低的语速
        nui_tts_instance.SetparamTts("speed_level", $"{speed}");

        //超过30秒的文本使用失败的问题，使用长文本版本 1:长文本版本  0:普通版本  注意：长文本只支持全云端合成，如果不是全云合成不可使用长文本合成。
        if (nui_tts_instance.GetUtf8CharsNum(ttsText) > 300)
        {
            nui_tts_instance.SetparamTts("tts_version", "1");
        }
        else
        {
            nui_tts_instance.SetparamTts("tts_version", "0");
        }

        // Created only after all parameters are set; the event callback completes it from the
        // synthesis thread.
        completionSource = new TaskCompletionSource<NuiResult>();
        nui_tts_instance.StartTts("1", "", ttsText); //task_id保持不变 
        return completionSource.Task;
    }

    public Task<bool> StopTextToSpeech()
    {
        //停止tts合成
        nui_tts_instance.CancelTts("");
        // Reports true at once, without waiting for the SDK to stop.
        return Task.FromResult(true);
    }
}
