// Stand-in for the WeChat open SDK (com.tencent.mm.opensdk): a pay request comes back to the app's
// IWXAPIEventHandler as a PayResp, always cancelled (errCode -2) unless a test has set NextAnswerPaid
// (errCode 0).
using Microsoft.Maui.Dispatching;

namespace Com.Tencent.MM.Opensdk.Constants
{
    public static class ConstantsAPI
    {
        public const int CommandPayByWx = 5;
    }
}

namespace Com.Tencent.MM.Opensdk.Modelbase
{
    public abstract class BaseReq : Java.Lang.Object
    {
        public abstract int Type { get; }
    }

    public abstract class BaseResp : Java.Lang.Object
    {
        public int ErrCode { get; set; }
        public string ErrStr { get; set; }
        public abstract int Type { get; }
    }
}

namespace Com.Tencent.MM.Opensdk.Modelpay
{
    using Com.Tencent.MM.Opensdk.Constants;
    using Com.Tencent.MM.Opensdk.Modelbase;

    public class PayReq : BaseReq
    {
        public string AppId { get; set; }
        public string PartnerId { get; set; }
        public string PrepayId { get; set; }
        public string PackageValue { get; set; }
        public string NonceStr { get; set; }
        public string TimeStamp { get; set; }
        public string Sign { get; set; }
        public override int Type => ConstantsAPI.CommandPayByWx;

        internal bool CheckArgs() => new[] { AppId, PartnerId, PrepayId, PackageValue, NonceStr, TimeStamp, Sign }.All(v => !string.IsNullOrEmpty(v));
    }

    public class PayResp : BaseResp
    {
        public string PrepayId { get; set; }
        public override int Type => ConstantsAPI.CommandPayByWx;
    }
}

namespace Com.Tencent.MM.Opensdk.Openapi
{
    using Com.Tencent.MM.Opensdk.Modelbase;
    using Com.Tencent.MM.Opensdk.Modelpay;

    public interface IWXAPIEventHandler : Android.Runtime.IJavaObject
    {
        void OnReq(BaseReq req);
        void OnResp(BaseResp resp);
    }

    public interface IWXAPI : Android.Runtime.IJavaObject
    {
        bool RegisterApp(string appId);
        bool SendReq(BaseReq req);
        bool HandleIntent(Android.Content.Intent intent, IWXAPIEventHandler handler);
    }

    public static class WXAPIFactory
    {
        /// <summary>Test switch: the next pay request answers paid (errCode 0); consumed by that request.</summary>
        public static bool NextAnswerPaid;

        public static IWXAPI CreateWXAPI(Android.Content.Context context, string appId) => new WXApi(appId);
    }

    /// <summary>
    /// The WeChat app's side: a sent pay request is answered once; the answer goes to the handler the
    /// app's pay entry activity gave HandleIntent (now, or when it next calls HandleIntent).
    /// </summary>
    internal class WXApi : Java.Lang.Object, IWXAPI
    {
        private static readonly object Lock = new();
        private static IWXAPIEventHandler _handler;
        private static BaseResp _pending;
        private readonly string _appId;
        private string _registered;

        public WXApi(string appId) { _appId = appId; }

        public bool RegisterApp(string appId)
        {
            _registered = appId ?? _appId;
            return !string.IsNullOrEmpty(_registered);
        }

        public bool SendReq(BaseReq req)
        {
            if (_registered == null || req is not PayReq pay || !pay.CheckArgs() || pay.AppId != _registered) return false;
            var paid = Interlocked.Exchange(ref WXAPIFactory.NextAnswerPaid, false);
            var resp = new PayResp
            {
                ErrCode = paid ? 0 : -2,
                ErrStr = paid ? null : "用户取消",
                PrepayId = pay.PrepayId,
            };
            IWXAPIEventHandler handler;
            lock (Lock)
            {
                _pending = resp;
                handler = _handler;
            }
            // The user answers in WeChat after this call returns; the app then gets the answer on its UI thread.
            if (handler != null)
            {
                var dispatcher = Dispatcher.GetForCurrentThread();
                if (dispatcher != null) dispatcher.Dispatch(() => Deliver(handler));
                else Task.Run(() => Deliver(handler));
            }
            return true;
        }

        public bool HandleIntent(Android.Content.Intent intent, IWXAPIEventHandler handler)
        {
            lock (Lock) _handler = handler;
            return Deliver(handler);
        }

        private static bool Deliver(IWXAPIEventHandler handler)
        {
            BaseResp resp;
            lock (Lock)
            {
                resp = _pending;
                _pending = null;
            }
            if (resp == null) return false;
            handler.OnResp(resp);
            return true;
        }
    }
}
