/*
 * Payment payload models. The two internal classes mirror a nested app-pay response so Json.NET
 * can read its code and trade number.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class PayInfo
  {
    public string Data { get; set; }

    public string Order { get; set; }
  }

  class AlipayResponse
  {
    [JsonProperty(PropertyName = "alipay_trade_app_pay_response")]
    public AlipayResponseDetails AlipayTradeAppPayResponse { get; set; }
  }

  class AlipayResponseDetails
  {
    public int Code { get; set; }

    /// <summary>
    /// Ignore leaves the property untouched when the JSON value is null, and omits it when
    /// serializing a null.
    /// </summary>
    [JsonProperty(PropertyName = "out_trade_no", NullValueHandling = NullValueHandling.Ignore)]
    public string OutTradeNo { get; set; }
  }
}
