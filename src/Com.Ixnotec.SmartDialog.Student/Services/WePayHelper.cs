/*
 * Sends a WeChat Pay request: InitPayUtils registers the app id with the WeChat API, fills a
 * PayReq from the given order fields and returns whether SendReq accepted it. Instance creates the
 * helper on first use and returns that same object afterwards.
 */
using Android.Content;
using Com.Tencent.MM.Opensdk.Modelpay;
using Com.Tencent.MM.Opensdk.Openapi;

using Microsoft.Maui.ApplicationModel;

namespace Com.Ixnotec.SmartDialog.Student.Services;

internal class WePayHelper
{
    static WePayHelper wePay;
    public static WePayHelper Instance => wePay is not null ? wePay : (wePay = new WePayHelper());

    public bool InitPayUtils(Context context, string appId, string partnerId, string prepayId, string packageValue, string nonceStr, string timeStamp, string sign)
    {
        var api = WXAPIFactory.CreateWXAPI(context, appId);
        api.RegisterApp(appId);
        PayReq req = new PayReq();
        req.AppId = appId;
        req.PartnerId = partnerId;
        req.PrepayId = prepayId;
        req.PackageValue = packageValue;
        req.NonceStr = nonceStr;
        req.TimeStamp = timeStamp;
        req.Sign = sign;
        return api.SendReq(req);
    }
}
