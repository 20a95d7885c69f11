/*
 * Connects a server-issued payment order to the payment SDK through an activity with an empty
 * screen. Order data and the result callback reach the activity through the static ServerData
 * rather than the intent. OnCreate starts the payment once when OpenPay is set and hands the
 * intent to the SDK, which calls OnResp with the outcome. OnResp reports success with the prepay
 * id or failure with the error text, then closes the activity.
 */
using Android.App;
using Android.OS;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Tencent.MM.Opensdk.Constants;
using Com.Tencent.MM.Opensdk.Modelbase;
using Com.Tencent.MM.Opensdk.Openapi;
using Newtonsoft.Json;

namespace com.ixnotec.ai.talkeasy.wxapi;

/// <summary>
/// 微信支付下单数据(服务器返回)
/// </summary>
public class WxpayServerData
{
    /// <summary>
    /// Property names map the server's JSON keys, and all values, the timestamp included, stay
    /// strings.
    /// </summary>
    [JsonProperty("appid")] public string AppId { get; set; }
    [JsonProperty("partnerid")] public string PartnerId { get; set; }
    [JsonProperty("prepayid")] public string PrepayId { get; set; }
    [JsonProperty("package")] public string PackageValue { get; set; }
    [JsonProperty("noncestr")] public string NonceStr { get; set; }
    [JsonProperty("timestamp")] public string TimeStamp { get; set; }
    [JsonProperty("sign")] public string Sign { get; set; }

    /// <summary>
    /// The callback and OpenPay flag exist only at runtime and are excluded from JSON.
    /// </summary>
    [JsonIgnore] internal DroidPayCallback Callback { get; set; }

    /// <summary>
    /// 打开界面时发起支付
    /// </summary>
    [JsonIgnore] public bool OpenPay { get; set; }
}

/// <summary>
/// 微信支付结果回调界面(微信要求位于 包名.wxapi), 界面留空
/// </summary>
[Activity(Name = "com.ixnotec.ai.talkeasy.wxapi.WXPayEntryActivity", Exported = true)]
public class WXPayEntryActivity : Activity, IWXAPIEventHandler
{
    /// <summary>
    /// Shared between the launch and the result callback. It must be set before the activity is
    /// created, because OnCreate reads it directly.
    /// </summary>
    public static WxpayServerData ServerData { get; set; }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var data = ServerData;
        var api = WXAPIFactory.CreateWXAPI(this, data.AppId);
        if (data.OpenPay)
        {
            // Cleared before starting, so a later OnCreate that carries the result intent does not
            // start the payment a second time.
            data.OpenPay = false;
            if (!WePayHelper.Instance.InitPayUtils(this, data.AppId, data.PartnerId, data.PrepayId, data.PackageValue, data.NonceStr, data.TimeStamp, data.Sign))
            {
                data.Callback?.OnFailed("微信支付启动失败", ZhifuPlatform.WechatPay);
                Finish();
                return;
            }
        }
        // The intent is passed to the SDK in both cases, so results come back through OnResp.
        api.HandleIntent(Intent, this);
    }

    public void OnReq(BaseReq req)
    {
    }

    public void OnResp(BaseResp resp)
    {
        // Responses of other types only close the activity.
        if (resp.Type == ConstantsAPI.CommandPayByWx)
        {
            var callback = ServerData?.Callback;
            // An error code of 0 is success. Any other code reports the SDK's error string.
            if (resp.ErrCode == 0)
                callback?.OnSuccess(ServerData.PrepayId, ZhifuPlatform.WechatPay);
            else
                callback?.OnFailed(resp.ErrStr, ZhifuPlatform.WechatPay);
        }
        Finish();
    }
}
