/*
 * Starts a payment on the platform passed to OnPay, wrapping the caller's callback in a weakly
 * held DroidPayCallback. Alipay goes through AliPayHelper with the raw order string. WeChat Pay
 * parses the data as WxpayServerData, stores it with the callback in WXPayEntryActivity's static
 * ServerData and launches that activity. Any other platform is ignored without a callback.
 */
using Com.Alipay.Sdk.App;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Runtime;
using Java.IO;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Tencent.MM.Opensdk.Modelbase;
using Com.Tencent.MM.Opensdk.Modelpay;
using Com.Tencent.MM.Opensdk.Openapi;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Platform;
using com.ixnotec.ai.talkeasy.wxapi;
namespace Com.Ixnotec.SmartDialog.Student.Services;

public class PaymentService : IPaymentService
{
    #region 支付宝

    private void Alipay(string data, IPaymentCallback callback)
    {
        AliPayHelper.Instance.Entry(data, Platform.CurrentActivity, new DroidPayCallback(callback));
    }

    #endregion

    #region 微信

    private void Wechatpay(string data, IPaymentCallback callback)
    {
        //通过拉起WXPayEntryActivity 安卓上已留空界面
        WXPayEntryActivity.ServerData = JsonConvert.DeserializeObject<WxpayServerData>(data);
        // The activity reads the static ServerData, so the callback and OpenPay must be set before
        // StartActivity.
        WXPayEntryActivity.ServerData.Callback = new DroidPayCallback(callback);
        WXPayEntryActivity.ServerData.OpenPay = true;
        Platform.CurrentActivity.StartActivity(typeof(WXPayEntryActivity));
    }

    #endregion

    public void OnPay(string data, ZhifuPlatform platform, IPaymentCallback callback)
    {
        switch (platform)
        {
            case ZhifuPlatform.Alipay:
                //支付宝支付
                Alipay(data, callback);
                break;
            case ZhifuPlatform.WechatPay:
                //微信支付
                Wechatpay(data, callback);
                break;
            default:
                break;
        }
    }
}
