/*
 * Plays raw 16-bit mono PCM files through a streaming AudioTrack. The constructor builds a 16 kHz
 * track, and SetSampleRate rebuilds it only when the rate differs. Play reads the file on a worker
 * task in chunks of the minimum buffer size and writes them to the track until end of file or
 * until Stop sets _pendingStop. It then stops the track, invokes onCompleted and closes the file.
 */
using Android.Media;
using Com.Ixnotec.SmartDialog.Student.Core;
using Java.Lang;
using Exception = Java.Lang.Exception;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class PcmAudioPlayer : IPcmAudioPlayer
{
    /// <summary>
    /// Static, so the rate and the minimum buffer size from the latest InitAudioTrack are shared by
    /// every instance.
    /// </summary>
    private static int SAMPLE_RATE = 16000;
    private AudioTrack audioTrack;
    private static int iMinBufSize = 0;
    private bool _pendingStop = false;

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

    public void SetSampleRate(int sampleRate)
    {
        if (SAMPLE_RATE != sampleRate)
        {
            ReleaseAudioTrack();
            InitAudioTrack(sampleRate);
        }
    }

    void StopInternal()
    {
        //Stop the player
        audioTrack.Flush();
        audioTrack.Pause();
        audioTrack.Stop();
    }

    private void InitAudioTrack(int samplerate)
    {
        SAMPLE_RATE = samplerate;
        iMinBufSize = AudioTrack.GetMinBufferSize(SAMPLE_RATE, ChannelOut.Mono, Encoding.Pcm16bit);
        audioTrack = new AudioTrack.Builder()
            .SetAudioAttributes(new AudioAttributes.Builder()
                .SetLegacyStreamType(Android.Media.Stream.Music)
                .Build())
            .SetAudioFormat(new AudioFormat.Builder()
                .SetSampleRate(SAMPLE_RATE)
                .SetChannelMask(ChannelOut.Mono)
                .SetEncoding(Encoding.Pcm16bit)
                .Build())
            .SetBufferSizeInBytes(iMinBufSize * 2)
            .SetTransferMode(AudioTrackMode.Stream)
            .Build();
    }

    public bool Init()
    {
        return true;
    }

    public void Play(string pcmFile, Action onCompleted = null)
    {
        Task.Run((() =>
        {
            Java.IO.FileInputStream fileInputStream = null;
            try
            {
                fileInputStream = new Java.IO.FileInputStream(pcmFile);
                var buffer = new byte[iMinBufSize];
                var ret = 0;
                _pendingStop = false;

                audioTrack.Play();
                while (_pendingStop == false && (ret = fileInputStream.Read(buffer)) != -1)
                {
                    audioTrack.Write(buffer, 0, ret);
                }

                System.Threading.Thread.Sleep(50);
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
            }
            finally
            {
                // 释放资源
                StopInternal();
                // Runs after every outcome, including an error or a stop request, and on the
                // worker thread.
                onCompleted?.Invoke();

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
        }));
    }

    public void Stop()
    {
        // The flag is set only while playing; the worker loop checks it before each read, so
        // playback ends once the chunk being written finishes.
        if (audioTrack != null && audioTrack.PlayState == PlayState.Playing)
        {
            _pendingStop = true;
        }
    }
}
