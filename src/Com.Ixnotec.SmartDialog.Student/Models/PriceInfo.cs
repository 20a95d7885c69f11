/*
 * Price record that maps snake_case JSON keys to original price, discounted price and discount
 * ratio.
 */
using Com.Ixnotec.SmartDialog.Student.Utils;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class PriceInfo
  {
    public int Id { get; set; }

    [JsonProperty("ori_price")]
    public double OriPrice { get; set; }

    [JsonProperty("dis_price")]
    public double DisPrice { get; set; }

    /// <summary>
    /// Defaults to 1, so a payload without dis_ratio keeps a ratio of 1.
    /// </summary>
    [JsonProperty("dis_ratio")]
    public double DisRatio { get; set; } = 1;
  }
}
