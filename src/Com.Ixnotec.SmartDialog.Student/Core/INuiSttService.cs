/*
 * Speech-to-text contract: initialized from JSON, started with a path and volume callback, then
 * stopped and released.
 */
namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface INuiSttService
    {
        bool Init(Newtonsoft.Json.Linq.JObject config);

        void Release();

        Task<NuiResult> StartSpeechToText(string path, Action<float>? volumeChangedCallback = null);

        Task<bool> StopSpeechToText();
    }
}
