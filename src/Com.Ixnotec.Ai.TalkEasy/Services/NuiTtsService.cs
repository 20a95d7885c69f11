/*
 * Runs text-to-speech through a NativeNui instance in TTS mode and returns each synthesis as a
 * task. Init copies model assets, initializes the engine from the config's "init" section and
 * applies every "common_config" entry as a parameter. StartTextToSpeech sets the voice, speed and
 * version, arms a TaskCompletionSource and starts synthesis. Audio chunks then arrive in
 * OnTtsDataCallback and are written to an optional WAV file. The end or error event closes the
 * file and completes the task with either the file path or the engine's error message.
 */
using Android.App;
using Android.Content;
using Android.Icu.Text;
using Android.OS;
using Android.Webkit;
using Com.Alibaba.Idst.Nui;
using Com.Ixnotec.Ai.TalkEasy.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Services
{
    public class NuiTtsService : Java.Lang.Object, INuiTtsService, INativeTtsCallback
    {
        private NativeNui nui_tts_instance = new NativeNui(Constants.ModeType.ModeTts);

        private bool inited = false;
        /// <summary>
        /// Only one pending synthesis is tracked, and each StartTextToSpeech call replaces it.
        /// </summary>
        private TaskCompletionSource<NuiResult> completionSource;

        string outputFilePath = null;
        Utils.WavWriter _wavWriter;
        JObject config;


        #region INativeTtsCallback callback

        /// <summary>
        /// Empty chunks are skipped. The writer opens on the first non-empty chunk as mono, 16000
        /// Hz, 16-bit, and receives every later chunk.
        /// </summary>
        public void OnTtsDataCallback(string info, int info_len, byte[] data)
        {
            if (data.Length == 0) return;
            if (_wavWriter == null && !string.IsNullOrEmpty(outputFilePath))
            {
                _wavWriter = Utils.WavWriter.Create(outputFilePath, 1, 16000, 16);
            }
            _wavWriter?.Write(data);
        }

        public void OnTtsEventCallback(NativeTtsCallbackTtsEvent @event, string task_id, int ret_code)
        {
            if (@event == NativeTtsCallbackTtsEvent.TtsEventStart)
            {
                //此部分为合成开始的回调
            }
            else if (@event == NativeTtsCallbackTtsEvent.TtsEventEnd)
            {
                // The file is closed before the task completes, so the returned path points at a
                // finished file. ResultData is null when no file name was given.
                CloseFile();
                //合成完成的回调
                completionSource?.SetResult(new NuiResult { ResultData = this.outputFilePath });
            }
            else if (@event == NativeTtsCallbackTtsEvent.TtsEventPause)
            {
            }
            else if (@event == NativeTtsCallbackTtsEvent.TtsEventResume)
            {
                //继续后将收到此回调
            }
            else if (@event == NativeTtsCallbackTtsEvent.TtsEventError)
            {
                CloseFile();
                // The error text is read from the engine's error_msg parameter, and ret_code goes
                // into ErrorCode.
                string err_msg = nui_tts_instance.GetparamTts("error_msg");
                completionSource?.SetResult(new NuiResult { ErrorCode = ret_code, ResultData = err_msg });
            }
        }

        public void OnTtsVolCallback(int vol)
        {
        }

        #endregion

        #region INuiTtsService 

        private string GenInitParams(string workpath)
        {
            string str = "";
            try
            {
                var init = (JObject)config["init"];
                init["device_id"] = Android.OS.Build.Serial;
                init["workspace"] = workpath;
                str = init.ToString(Formatting.None);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            return str;
        }

        private void CloseFile()
        {
            _wavWriter?.Dispose();
            _wavWriter = null;
        }

        /// <summary>
        /// Stores the config on every call, but engine setup runs only until it first succeeds.
        /// inited is set last, after every common_config parameter has been applied.
        /// </summary>
        public bool Init(JObject config)
        {
            this.config = config;
            if (inited)
            {
                return true;
            }
            string filepath = CommonUtils.GetModelPath(Microsoft.Maui.ApplicationModel.Platform.AppContext);
            if (!CommonUtils.CopyAssetsData(Microsoft.Maui.ApplicationModel.Platform.AppContext))
            {
                return false;
            }
            int ret = nui_tts_instance.Tts_initialize(this, GenInitParams(filepath), Constants.LogLevel.LogLevelWarning, false);
            if (ret != 0)
            {
                return false;
            }
            // Every common_config value must convert to a string. Each key and value pair becomes
            // one engine parameter.
            var props = config["common_config"].ToObject<Dictionary<string, string>>();
            foreach (var pair in props)
            {
                nui_tts_instance.SetparamTts(pair.Key, pair.Value);
            }
            inited = true;
            return true;
        }

        public void Release()
        {
            // Releases the engine and closes any open file. Because TrySetResult is used below, a
            // task that a callback already completed is left as it is. Clearing inited makes the
            // next Init reinitialize the engine.
            nui_tts_instance?.Tts_release();
            CloseFile();
            // A synthesis still awaited ends without a file.
            completionSource?.TrySetResult(new NuiResult());
            completionSource = null;
            inited = false;
        }

        /// <summary>
        /// Returns null instead of a task when the text is empty or Init has not succeeded, so
        /// callers must check for null before awaiting.
        /// </summary>
        public Task<NuiResult> StartTextToSpeech(string ttsText, string voiceName, string saveFileName = null)
        {
            if (string.IsNullOrEmpty(ttsText)) return null;
            if (!inited)
            {
                return null;
            }
            // Any file left open by an earlier synthesis is closed before outputFilePath changes.
            CloseFile();
            if (!string.IsNullOrEmpty(saveFileName))
            {
                outputFilePath = saveFileName;
                try
                {
                    //创建目录
                    string folder = System.IO.Path.GetDirectoryName(saveFileName);
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    else
                    {
                        //删除文件
                        System.IO.File.Delete(saveFileName);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Without a file name, audio chunks are not written anywhere and ResultData comes
                // back null.
                outputFilePath = null;
            }
            /*中文:zhitian_emo  英文:annie*/
            nui_tts_instance.SetparamTts("font_name", voiceName);
            // The speed level is set to "1.0" on every call.
            nui_tts_instance.SetparamTts("speed_level", "1.0");
            // Texts over 300 UTF-8 characters, as counted by the engine, use tts_version "1";
            // shorter texts use "0". For example, a 301-character text selects "1".
            if (nui_tts_instance.GetUtf8CharsNum(ttsText) > 300)
            {
                nui_tts_instance.SetparamTts("tts_version", "1");
            }
            else
            {
                nui_tts_instance.SetparamTts("tts_version", "0");
            }
            completionSource = new TaskCompletionSource<NuiResult>();
            // The task is created before StartTts so that callbacks fired during synthesis can
            // complete it.
            nui_tts_instance.StartTts("1", "",ttsText);
            return completionSource.Task;
        }

        public Task<bool> StopTextToSpeech()
        {
            // Reports true at once, whatever the cancel outcome.
            nui_tts_instance.CancelTts("");
            return Task.FromResult(true);
        }
        #endregion
    }
}
