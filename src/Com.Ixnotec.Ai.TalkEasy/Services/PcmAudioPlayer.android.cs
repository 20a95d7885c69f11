/*
 * Plays raw 16-bit mono PCM files through an Android AudioTrack in streaming mode. The constructor
 * builds the track at the current sample rate, and SetSampleRate rebuilds it only when the rate
 * changes. Play reads the file on a background task in chunks of the minimum buffer size and
 * writes each chunk to the track. Before each read it checks a flag that Stop sets. Afterwards the
 * finally block stops the track and runs the completion callback, even when a Java exception was
 * caught. The same track is reused across plays, so it is stopped after each play but not
 * released.
 */
using Android.Media;
using Com.Ixnotec.Ai.TalkEasy.Core;

namespace Com.Ixnotec.Ai.TalkEasy.Services;

public class PcmAudioPlayer : IPcmAudioPlayer
{
    private AudioTrack? audioTrack;
    /// <summary>
    /// Static, so the rate and the buffer size are shared by every player instance, and the last
    /// track to be initialised sets them.
    /// </summary>
    private static int SAMPLE_RATE = 16000;
    private static int iMinBufSize = 0;
    /// <summary>
    /// Play clears this flag when it starts, Stop sets it, and the playback loop checks it before
    /// each read.
    /// </summary>
    private bool _pendingStop = false;

    /// <summary>
    /// 预加载AudioTrack
    /// </summary>
    public PcmAudioPlayer()
    {
        InitAudioTrack(SAMPLE_RATE);
    }

    public void ReleaseAudioTrack()
    {
        audioTrack.Stop();
        audioTrack.Release();
        audioTrack = null;
    }

    /// <summary>
    /// 播放前或后动态更改采样率
    /// </summary>
    /// <param name="sampleRate"></param>
    public void SetSampleRate(int sampleRate)
    {
        // Compares against the shared rate. For example, 16000 on a fresh player keeps the
        // existing track, while 24000 releases it and builds a new one.
        if (SAMPLE_RATE != sampleRate)
        {
            ReleaseAudioTrack();
            InitAudioTrack(sampleRate);
        }
    }

    /// <summary>
    /// Called from Play's finally block after each playback. The track is kept for the next play,
    /// not released.
    /// </summary>
    private void StopInternal()
    {
        audioTrack.Flush();
        audioTrack.Pause();
        audioTrack.Stop();
    }

    /// <summary>
    /// The track's buffer is twice the minimum size the device reports for mono 16-bit output at
    /// this rate, and Play uses that minimum size as its read chunk length.
    /// </summary>
    private void InitAudioTrack(int samplerate)
    {
        SAMPLE_RATE = samplerate;

        // 需要的最小缓冲区大小（单位：字节）
        iMinBufSize = AudioTrack.GetMinBufferSize(SAMPLE_RATE,
                // 声道配置：音频通道数量（单声道）
                ChannelOut.Mono,
                // 单个音频样本位数、音频格式（16bit）
                Encoding.PcmS16bit);

        audioTrack = new AudioTrack.Builder()
            // 音频属性配置
            .SetAudioAttributes(new AudioAttributes.Builder()
                // 音频流类型
                .SetLegacyStreamType(Android.Media.Stream.Music)
                .Build()
            )
            // 音频格式 需与PCM数据参数一致
            .SetAudioFormat(new AudioFormat.Builder()
                // 音频采样率 要求采样率与录制端一致
                .SetSampleRate(SAMPLE_RATE)
                // 声道配置：输出（单声道）
                .SetChannelMask(ChannelOut.Mono)
                // 音频输出编码格式 根据PCM数据定义
                .SetEncoding(Encoding.PcmS16bit)
                .Build()
            )
            // 音频数据输出大小（内存缓冲区大小）
            .SetBufferSizeInBytes(iMinBufSize * 2)
            // 流模式
            .SetTransferMode(AudioTrackMode.Stream)
            .Build();
    }

    public bool Init()
    {
        return true;
    }

    public void Play(string pcmFile, System.Action onCompleted = null)
    {
        Task.Run(() =>
        {
            Java.IO.FileInputStream fileInputStream = null;
            try
            {
                fileInputStream = new Java.IO.FileInputStream(pcmFile);

                // 申请数据块
                byte[] bytes = new byte[iMinBufSize];

                int len;
                _pendingStop = false; // reset flag
                audioTrack.Play();
                // Read returns -1 at end of file. Each chunk is written up to the number of bytes
                // actually read, so the last partial chunk is not padded.
                while (!_pendingStop && (len = fileInputStream.Read(bytes)) != -1)
                {
                    audioTrack.Write(bytes, 0, len);
                }
                // 播放完后停止播放
                Thread.Sleep(50); // 让音频运行完毕
            }
            catch (Java.Lang.Exception ex)
            {
                ex.PrintStackTrace();
            }
            finally
            {
                // Runs after a normal end, a stop request or a caught Java exception, and the
                // callback is invoked only after the track has been stopped.
                StopInternal();               // stop the AudioTrack playback
                onCompleted?.Invoke();           // notify completion

                if (fileInputStream != null)
                {
                    try
                    {
                        fileInputStream.Close();
                    }
                    catch (Java.IO.IOException e)
                    {
                        e.PrintStackTrace();
                    }
                }
            }
        });
    }

    public void Stop()
    {
        // Only signals the loop; the background task in Play stops the track once its current
        // write returns. It has no effect unless the track is playing.
        if (audioTrack != null && audioTrack.PlayState == PlayState.Playing)
        {
            _pendingStop = true; // signal the playback loop to stop
        }
    }
}
