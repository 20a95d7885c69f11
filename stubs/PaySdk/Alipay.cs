// Stand-in for the Alipay SDK (com.alipay.sdk.app.PayTask): the user always cancels (resultStatus 6001)
// unless a test has set NextAnswerPaid, which makes the next payment succeed (9000).
using System.Text.Json.Nodes;
using System.Web;

namespace Com.Alipay.Sdk.App
{
    public class PayTask : Java.Lang.Object
    {
        /// <summary>Test switch: the next PayV2 answers paid; consumed by that call.</summary>
        public static bool NextAnswerPaid;

        public PayTask(Android.App.Activity activity) { }

        /// <summary>Pays the signed order string (app_id=…&amp;biz_content=…&amp;sign=…) and answers resultStatus, result and memo.</summary>
        public IDictionary<string, string> PayV2(string orderInfo, bool isShowPayLoading)
        {
            if (!Interlocked.Exchange(ref NextAnswerPaid, false))
                return new Dictionary<string, string> { ["resultStatus"] = "6001", ["result"] = "", ["memo"] = "用户中途取消" };

            var order = HttpUtility.ParseQueryString(orderInfo ?? "");
            var content = JsonNode.Parse(order["biz_content"] ?? "{}");
            var response = new JsonObject
            {
                ["alipay_trade_app_pay_response"] = new JsonObject
                {
                    ["code"] = "10000",
                    ["msg"] = "Success",
                    ["app_id"] = order["app_id"],
                    ["out_trade_no"] = content?["out_trade_no"]?.ToString(),
                    ["trade_no"] = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                    ["total_amount"] = content?["total_amount"]?.ToString(),
                    ["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                },
                ["sign_type"] = order["sign_type"],
            };
            return new Dictionary<string, string> { ["resultStatus"] = "9000", ["result"] = response.ToJsonString(), ["memo"] = "" };
        }
    }
}
