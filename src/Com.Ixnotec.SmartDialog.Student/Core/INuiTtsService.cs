/*
 * Text-to-speech contract: initialized from JSON, it speaks text in a named voice and may also
 * take a file name to save to.
 */
using Newtonsoft.Json.Linq;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface INuiTtsService
    {
        bool Init(JObject config);

        void Release();

        Task<NuiResult> StartTextToSpeech(string ttsText, string voiceName, string? saveFileName = null);

        Task<bool> StopTextToSpeech();
    }
}
