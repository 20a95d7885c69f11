/*
 * Callback for one-key login: a token on success, or a result and a code on failure.
 */
namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IOneKeyAuthResult
    {
        void OnGetTokenSuccess(string token);

        void OnFailed(OneKeyAuthResult result, string code);
    }
}
