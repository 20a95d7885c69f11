/*
 * Json.NET shapes for an Alipay app-pay response, where the details object sits under the
 * alipay_trade_app_pay_response key.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    class AlipayResponse
    {
        [JsonProperty(PropertyName = "alipay_trade_app_pay_response")]
        public AlipayResponseDetails AlipayTradeAppPayResponse { get; set; }
    }

    class AlipayResponseDetails
    {
        public int Code { get; set; }
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for out_trade_no is skipped, and a null
        /// OutTradeNo is omitted when serializing.
        /// </summary>
        [JsonProperty(PropertyName = "out_trade_no", NullValueHandling = NullValueHandling.Ignore)]
        public string OutTradeNo { get; set; }
    }
}
