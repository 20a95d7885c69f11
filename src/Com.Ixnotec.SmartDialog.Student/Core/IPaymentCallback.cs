/*
 * Receives payment outcomes with their data and platform; OnSuccess is awaited for a bool.
 */
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IPaymentCallback
    {
        Task<bool> OnSuccess(string data, ZhifuPlatform platform);

        void OnFailed(string data, ZhifuPlatform platform);
    }
}
