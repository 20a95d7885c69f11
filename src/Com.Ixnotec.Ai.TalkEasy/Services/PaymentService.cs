/*
 * Starts an app payment through Alipay or WeChat Pay on Android and reports the outcome to an
 * IPaymentCallback. OnPay picks the route from the platform value. For Alipay, PayV2 runs on a
 * background Java thread and its result is posted to a Handler that calls the stored callback. For
 * WeChat Pay, the server data is deserialized into a static field on WXPayEntryActivity, the
 * callback is attached and that activity is launched. DroidPayCallback keeps the callback only
 * through a weak reference, so a result is dropped if the caller has already been collected.
 */
using System;
using Com.Alipay.Sdk.App;
using com.ixnotec.ai.talkeasy.wxapi;

using Com.Ixnotec.Ai.TalkEasy.Core;
using Com.Tencent.MM.Opensdk.Modelpay;
using Com.Tencent.MM.Opensdk.Openapi;

using Org.Json;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;
using Com.Ixnotec.Ai.TalkEasy.Models;

namespace Com.Ixnotec.Ai.TalkEasy.Services
{
    public class PaymentService : IPaymentService
    {
        /// <summary>
        /// Passes the current activity to the AliPayHelper singleton, because PayTask is
        /// constructed from it.
        /// </summary>
        void Alipay(string data, IPaymentCallback callback)
        {
            AliPayHelper.Instance.Entry(data, Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, new DroidPayCallback(callback));
        }

        void Wechatpay(string data, IPaymentCallback callback)
        {
            // The data must be JSON that fits WxpayServerData. The static ServerData, with its
            // callback and OpenPay flag, is set before StartActivity, so it is in place when the
            // activity starts.
            WXPayEntryActivity.ServerData = JsonConvert.DeserializeObject<WxpayServerData>(data);
            WXPayEntryActivity.ServerData.Callback = new DroidPayCallback(callback);
            WXPayEntryActivity.ServerData.OpenPay = true;
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(typeof(WXPayEntryActivity));
        }

        /// <summary>
        /// Platform values other than Alipay and WechatPay do nothing and never call back.
        /// </summary>
        public void OnPay(string data, ZhifuPlatform platform, IPaymentCallback callback, bool isSubscript = false)
        {
            switch (platform)
            {
                case ZhifuPlatform.Alipay:                    
                    Alipay(data, callback);
                    break;
                case ZhifuPlatform.WechatPay:
                    Wechatpay(data, callback);
                    break;
            }
        }
    }

    #region 微信支付

    /// <summary>
    /// A lazily created singleton. It registers the app id with the WeChat API and sends a PayReq
    /// built from the given order fields.
    /// </summary>
    class WePayHelper
    {
        private static WePayHelper wePay;

        public static WePayHelper Instance
        {
            get
            {
                if (wePay == null)
                {
                    wePay = new WePayHelper();
                }

                return wePay;
            }
        }

        /// <summary>
        /// Every field is copied into the request as given, and the method returns the bool from
        /// SendReq.
        /// </summary>
        public bool InitPayUtils(Android.Content.Context context, string appId, string partnerId, string prepayId, string packageValue, string nonceStr, string timeStamp, string sign)
        {
            var api = WXAPIFactory.CreateWXAPI(context, appId);
            api.RegisterApp(appId);
            var payreq = new PayReq();
            payreq.AppId = appId;
            payreq.PartnerId = partnerId;
            payreq.PrepayId = prepayId;
            payreq.PackageValue = packageValue;
            payreq.NonceStr = nonceStr;
            payreq.TimeStamp = timeStamp;
            payreq.Sign = sign;
            return api.SendReq(payreq);
        }
    }

    #endregion

    #region 支付宝

    /// <summary>
    /// A singleton in which the callback field holds the caller of the latest Entry; each result
    /// reaches that callback through the Handler.
    /// </summary>
    class AliPayHelper
    {
        private static AliPayHelper aliPay;

        private DroidPayCallback callback;

        /// <summary>
        /// Because the Handler is built without a Looper argument, it binds to the looper of the
        /// thread that first reads Instance.
        /// </summary>
        private global::Android.OS.Handler mHandler;

        private AliPayHelper()
        {
            mHandler = new global::Android.OS.Handler(OnHandle);
        }

        public static AliPayHelper Instance
        {
            get
            {
                if (aliPay == null)
                {
                    aliPay = new AliPayHelper();

                }
                return aliPay;
            }
        }

        public void Entry(string orderInfo, Android.App.Activity activity, DroidPayCallback callback)
        {
            this.callback = callback;
            // PayV2 blocks, so it runs on a new Java thread. Its result map is wrapped as an
            // AliPayResult and posted with What = 1 to the handler's thread.
            new Java.Lang.Thread(new Java.Lang.Runnable(() =>
            {
                var result = new PayTask(activity).PayV2(orderInfo, true);

                Android.OS.Message msg = new Android.OS.Message();
                msg.What = 1;
                msg.Obj = new AliPayResult(result);
                mHandler.SendMessage(msg);
            })).Start();
        }

        /// <summary>
        /// Subclasses Java.Lang.Object so it can travel in Message.Obj. A null map leaves all three
        /// properties null, and unknown keys are ignored.
        /// </summary>
        public class AliPayResult : Java.Lang.Object
        {
            public string ResultStatus { get; private set; }
            public string Result { get; private set; }
            public string Memo { get; private set; }

            public AliPayResult(System.Collections.Generic.IDictionary<string,string> rawResult)
            {
                if (rawResult == null)
                {
                    return;
                }

                foreach (var pair in rawResult)
                {
                    if (Android.Text.TextUtils.Equals(pair.Key, "resultStatus"))
                    {
                        ResultStatus = pair.Value;
                    }
                    else if (Android.Text.TextUtils.Equals(pair.Key, "result"))
                    {
                        Result = pair.Value;
                    }
                    else if (Android.Text.TextUtils.Equals(pair.Key, "memo"))
                    {
                        Memo = pair.Value;
                    }
                }
            }

            public override string ToString()
            {
                return "resultStatus={" + ResultStatus + "};memo={" + Memo
                        + "};result={" + Result + "}";
            }
        }

        /// <summary>
        /// Recovers the AliPayResult with JavaCast and calls OnSuccess with the Result string,
        /// without reading ResultStatus.
        /// </summary>
        private void OnHandle(Android.OS.Message msg)
        {
            var payResult = Android.Runtime.Extensions.JavaCast<AliPayResult>(msg.Obj);

            // 同步返回的结果必须放置到服务端进行验证（验证的规则请看https://doc.open.alipay.com/doc2/
            // detail.htm?spm=0.0.0.0.xdvAU6&treeId=59&articleId=103665&
            // docType=1) 建议商户依赖异步通知
            string resultInfo = payResult.Result;// 同步返回需要验证的信息

            callback.OnSuccess(resultInfo, ZhifuPlatform.Alipay);
        }
    }

    #endregion

    #region Callback

    /// <summary>
    /// The weak reference lets the caller be collected while a payment is pending; once it is gone,
    /// both methods do nothing.
    /// </summary>
    class DroidPayCallback : Java.Lang.Object, Java.IO.ISerializable
    {
        System.WeakReference<IPaymentCallback> _callbackRef;

        public DroidPayCallback(IPaymentCallback callback)
        {
            _callbackRef = new System.WeakReference<IPaymentCallback>(callback);
        }

        public void OnSuccess(string data, ZhifuPlatform platform)
        {
            if (_callbackRef.TryGetTarget(out var callback) && callback != null)
            {
                callback.OnSuccess(data, platform);
            }
        }

        public void OnFailed(string data, ZhifuPlatform platform)
        {
            if (_callbackRef.TryGetTarget(out var callback) && callback != null)
            {
                callback.OnFailed(data, platform);
            }
        }
    }

    #endregion
}
