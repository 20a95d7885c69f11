/*
 * PCM audio player: Init, Play a file with an optional completion action, and Stop.
 */
namespace Com.Ixnotec.SmartDialog.Student.Core;

public interface IPcmAudioPlayer
{
    void Play(string pcmFile, Action? onCompleted = null);
    void Stop();
    bool Init();
}
