/*
 * Starts a payment from data on a chosen platform and reports the outcome to an IPaymentCallback.
 */
using Com.Ixnotec.SmartDialog.Student.Models;
using System.Reflection.Metadata;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IPaymentService
    {
        void OnPay(string data, ZhifuPlatform platform, IPaymentCallback callback);
    }
}
