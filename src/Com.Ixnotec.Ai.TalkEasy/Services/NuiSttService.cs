/*
 * Runs speech-to-text through the NativeNui SDK, feeding it microphone audio and turning its
 * callbacks into a task result. Init must run first: it copies model assets, initializes the SDK
 * from the config's "init" section and applies its "nls_config" section. StartSpeechToText creates
 * an AudioRecord on first use, arms a TaskCompletionSource and starts a dialog. The SDK then pulls
 * audio through OnNuiNeedAudioData, which also copies each read into an optional WAV file, and
 * drives the recorder through OnNuiAudioStateChanged. A final result, an ASR error or a mic error
 * completes the shared task and closes the WAV writer.
 */
using Android.Content;
using Com.Alibaba.Idst.Nui;
using Com.Ixnotec.Ai.TalkEasy;
using Com.Ixnotec.Ai.TalkEasy.Core;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.Json;
using System;
using System.Runtime;
using System.Text;

namespace Com.Ixnotec.Ai.TalkEasy.Services
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets this instance be passed to the Java SDK as its callback
    /// object.
    /// </summary>
    public class NuiSttService : Java.Lang.Object, INuiSttService, INativeNuiCallback
    {
        NativeNui nui_instance = new NativeNui();
        JObject config;

        /// <summary>
        /// 640 bytes is 320 samples of 2 bytes each, which is 20 ms at 16000 Hz mono 16-bit; the
        /// recorder buffer is a multiple of it.
        /// </summary>
        const int WAVE_FRAM_SIZE = 640; //20ms audio for 16k/16bit/mono
        const int SAMPLE_RATE = 16000;

        /// <summary>
        /// This flag is set only after Initialize returns 0. Init returns early while it is true,
        /// and Release clears it.
        /// </summary>
        bool inited = false;

        Android.Media.AudioRecord mAudioRecorder;


        /// <summary>
        /// Holds a path only between a StartSpeechToText call that names a file and the end of that
        /// dialog. OnNuiNeedAudioData opens the WAV writer from it.
        /// </summary>
        string outputFilePath = null;
        Utils.WavWriter _wavWriter;


        /// <summary>
        /// Created anew by each StartSpeechToText call. It is completed by an SDK callback, or at
        /// once when StartDialog fails.
        /// </summary>
        TaskCompletionSource<NuiResult> completionSource;
        Action<float> volumeChanged;


        #region INativeNuiCallback

        public void OnNuiAudioRMSChanged(float val)
        {
            volumeChanged?.Invoke(val);
        }

        /// <summary>
        /// The SDK decides when the recorder starts, pauses or is released. StartSpeechToText
        /// creates mAudioRecorder before calling StartDialog, so the recorder exists by StateOpen.
        /// </summary>
        public void OnNuiAudioStateChanged(Constants.AudioState state)
        {
            if (state == Constants.AudioState.StateOpen)
            {
                mAudioRecorder.StartRecording();
            }
            else if (state == Constants.AudioState.StateClose)
            {
                mAudioRecorder?.Release();
            }
            else if (state == Constants.AudioState.StatePause)
            {
                this.mAudioRecorder.Stop();
            }
        }

        public void OnNuiEventCallback(Constants.NuiEvent @event, int resultCode, int arg2, KwsResult kwsResult, AsrResult asrResult)
        {
            // The WAV file is closed before the task completes, so the file is finished by the
            // time the awaiting caller resumes.
            if (@event == Constants.NuiEvent.EventAsrResult)
            {
                _wavWriter?.Dispose();
                _wavWriter = null;

                completionSource?.SetResult(new NuiResult { ResultData = asrResult.ResultContent });
                outputFilePath = null;
            }
            else if (@event == Constants.NuiEvent.EventAsrPartialResult)
            {

            }
            else if (@event == Constants.NuiEvent.EventAsrError)
            {
                _wavWriter?.Dispose();
                _wavWriter = null;
                outputFilePath = null;
                completionSource?.SetResult(new NuiResult { ErrorCode = asrResult.ResultCode, ResultData = "" });
            }
            else if (@event == Constants.NuiEvent.EventMicError)
            {
                // A mic error also stops the recorder, then reports in the same way as an ASR
                // error.
                mAudioRecorder.Stop();
                _wavWriter?.Dispose();
                _wavWriter = null;
                outputFilePath = null;
                completionSource?.SetResult(new NuiResult { ErrorCode = asrResult.ResultCode, ResultData = "" });
            }
        }

        /// <summary>
        /// The SDK calls this to pull audio. It returns the byte count read, or -1 when the
        /// recorder is not initialized.
        /// </summary>
        public int OnNuiNeedAudioData(byte[] buffer, int len)
        {
            if (this.mAudioRecorder.State != Android.Media.State.Initialized)
            {
                return -1;
            }
            int size = mAudioRecorder.Read(buffer, 0, len);

            // The writer is created on the first audio pull after a dialog starts, as 1 channel,
            // 16000 Hz, 16 bits, matching the recorder format.
            if (_wavWriter == null && !string.IsNullOrEmpty(outputFilePath))
            {
                _wavWriter = Utils.WavWriter.Create(outputFilePath, 1, SAMPLE_RATE, 16);
            }

            if (size > 0)
            {
                // Only the filled part of the buffer is written: a read of 320 bytes into a
                // 640-byte buffer writes buffer[0..320].
                _wavWriter?.Write(buffer[..size]);
            }
             return size;
        }

        public void OnNuiVprEventCallback(Constants.NuiVprEvent @event)
        {

        }
        #endregion

        #region interface of INuiSttService

        /// <summary>
        /// Adds the device id and workspace to the config's "init" object in place and returns it
        /// as compact JSON. If a JSONException is caught, the result is an empty string.
        /// </summary>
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

    

        /// <summary>
        /// Wraps the "nls_config" section in a JSON object with service_type 0 and returns it as a
        /// string; Init passes that string to SetParams.
        /// </summary>
        private string GenParams()
        {
            string str = "";
            try
            {
                var root = new JSONObject();
                root.Put("nls_config", new JSONObject(config["nls_config"].ToString(Newtonsoft.Json.Formatting.None)));
                root.Put("service_type", 0);
                str = root.ToString();
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            return str;
        }

        /// <summary>
        /// Always stores the new config, so later StartSpeechToText calls read its "process"
        /// section. SDK setup and nls_config run only on the first successful call. The method
        /// returns false if asset copying or Initialize fails, and inited then stays false.
        /// </summary>
        public bool Init(JObject config)
        {
            this.config = config;
            if (inited) { return true; }
            string workpath = CommonUtils.GetModelPath(global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
            if (!CommonUtils.CopyAssetsData(global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity))
            {
                return false;
            }
            int ret = nui_instance.Initialize(this, GenInitParams(workpath), Constants.LogLevel.LogLevelWarning, false);
            if (ret == 0)
            {
                inited = true;
            }
            else
            {
                return false;
            }

            // Parameters are applied only after Initialize has succeeded.
            string params_str = GenParams();
            nui_instance.SetParams(params_str);
            return true;
        }

        /// <summary>
        /// Releases the SDK, drops the recorder and the per-dialog state, and clears inited. The
        /// next Init therefore reinitializes the SDK, and the next start builds a new recorder.
        /// </summary>
        public void Release()
        {
            nui_instance?.Release();
            mAudioRecorder = null;
            _wavWriter?.Dispose();
            _wavWriter = null;
            completionSource = null;
            volumeChanged = null;
            this.inited = false;
        }

        /// <summary>
        /// The work runs on the main thread. The returned task completes when a callback sets the
        /// result, not when StartDialog returns.
        /// </summary>
        public Task<NuiResult> StartSpeechToText(string saveFileName, Action<float> volumeChangedCallback = null)
        {

            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (mAudioRecorder == null)
                {
                    // The buffer is 4 × 640 = 2560 bytes, which is four 20 ms frames.
                    mAudioRecorder = new Android.Media.AudioRecord(
                        Android.Media.AudioSource.Mic, SAMPLE_RATE, Android.Media.ChannelIn.Mono,
                        Android.Media.Encoding.Pcm16bit, WAVE_FRAM_SIZE * 4);
                    //GetMinBufferSize(213440) = WAVE_FRAM_SIZE*8 
                    //在一些机型上会导致AudioRecord或AudioTrack初始化失败
                    //建议在初始化AudioRecord或AudioTrack时将其bufferSizeInBytes字段设置为WAVE_FRAM_SIZE的倍数或4倍或8倍，其中WAVE_FRAM_SIZE = 640，即20ms音频。
                    //写入/读取buffer长度为WAVE_FRAM_SIZE整数倍的数据可以保证获得完美的性能。 

                    System.Threading.Thread.Sleep(50);
                }

                // Defaults to an empty JSON object. The config's "process" section replaces it
                // when that section is present and not null.
                string parameters = "{}";
                try
                {
                    if(config["process"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
                    {
                        parameters = config["process"].ToString(Formatting.None);
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }

                // When the directory already exists, any old file at the path is deleted so no
                // stale audio remains. Errors from creating the directory or deleting the file are
                // swallowed, and the dialog still starts.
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


                // The task must exist before StartDialog, because the SDK callbacks complete it.
                completionSource = new TaskCompletionSource<NuiResult>();
                this.volumeChanged = volumeChangedCallback;

                //Constants.VadMode.TYPE_P2T 常用的一句话模式，说话结束后脸上自动强制判停
                //Constants.VadMode.TYPE_VAD 长语音模式，通过在线VAD模型判停，静音后不会断句
                int ret = nui_instance.StartDialog(Constants.VadMode.TypeP2t, parameters);
                // A return value above 10000 counts as a failed start. The task then completes at
                // once with that code and ResultData "start".
                if (ret > 10000)
                {
                    completionSource?.SetResult(new NuiResult { ErrorCode = ret, ResultData = "start" });
                }
                return await completionSource.Task;
            });
        }

        /// <summary>
        /// 停止ASR
        /// </summary>
        /// <returns></returns>
        public async Task<bool> StopSpeechToText()
        {
            // When the service is not initialized, the method returns false without touching the
            // SDK.
            bool ret = false;
            if (inited)
            {
                //send stop cmd to SDK, sdk will callback with a final result!
                //Return 0 indicates success, and others indicate failure.
                ret = await Task.Run(() => {
                    //8k音频在一些设备表现不佳，说完后VAD判停无法出结果，此时判断内置录音机如果已经停止就可以认为音频数据已经输送结束
                    //16k没问题
                    var recordingState = mAudioRecorder.RecordingState;
                    // The recording state is read before StopDialog is called. The result is true
                    // only if StopDialog returns less than 10000 and the recorder had not already
                    // stopped.
                    return (nui_instance.StopDialog() < 10000 && recordingState != Android.Media.RecordState.Stopped);
                });
            }

            return ret;
        }

        #endregion
    }
}
