/*
 * Runs an Alipay payment off the UI thread and hands the outcome back through a handler. Entry
 * stores the callback, then starts a Java thread that calls PayTask.PayV2 with the order string,
 * wraps the returned map in an AliPayResult and posts it to mHandler. OnHandle unpacks that
 * message and reports the raw result string for the Alipay platform. The callback is a single
 * field, so a second Entry replaces the target of any result still pending.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using Com.Alipay.Sdk.App;
using Com.Ixnotec.SmartDialog.Student.Core;
using Java.IO;
using Java.Lang;
using Java.Net;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Services;

internal class AliPayHelper
{
    private AliPayHelper()
    {
        // A Handler built without an explicit looper binds to the looper of the constructing
        // thread, so OnHandle runs on that thread.
        mHandler = new Handler(OnHandle);
    }

    static AliPayHelper aliPay;
    public static AliPayHelper Instance => aliPay is null ? new AliPayHelper() : aliPay;

    private DroidPayCallback callback;
    private Handler mHandler;

    /// <summary>
    /// 支付宝支付业务
    /// </summary>
    public void Entry(string orderInfo, Activity activity, DroidPayCallback callback)
    {
        this.callback = callback;
        Java.Lang.Thread payThread = new Java.Lang.Thread(new Runnable(() =>
        {
            var task = new PayTask(activity);
            // PayV2 blocks until the payment flow finishes, which is why it runs on its own thread
            // instead of the caller's.
            var result = task.PayV2(orderInfo, true);
            Message msg = new Message
            {
                What = 1,
                Obj = new AliPayResult(result)
            };
            mHandler.SendMessage(msg);
        }));
        payThread.Start();
    }

    void OnHandle(Message msg)
    {
        var payResult = msg.Obj.JavaCast<AliPayResult>();
        // Every outcome is passed to OnSuccess; only the result field is forwarded, while
        // ResultStatus and Memo stay in the wrapper.
        callback.OnSuccess(payResult.Result, Student.Models.ZhifuPlatform.Alipay);
    }

    public class AliPayResult : Java.Lang.Object
    {
        public string ResultStatus { get; private set; }
        public string Result { get; private set; }
        public string Memo { get; private set; }

        /// <summary>
        /// A null map leaves all three properties null, and keys other than resultStatus, result
        /// and memo are ignored.
        /// </summary>
        public AliPayResult(IDictionary<string, string> rawResult)
        {
            if (rawResult == null)
            {
                return;
            }

            foreach (string key in rawResult.Keys)
            {
                if (TextUtils.Equals(key, "resultStatus"))
                {
                    ResultStatus = rawResult[key];
                }
                else if (TextUtils.Equals(key, "result"))
                {
                    Result = rawResult[key];
                }
                else if (TextUtils.Equals(key, "memo"))
                {
                    Memo = rawResult[key];
                }
            }
        }

        public override string ToString()
        {
            return "resultStatus={" + ResultStatus + "};memo={" +
                   Memo + "};result={" + Result + "}";
        }
    }
}
