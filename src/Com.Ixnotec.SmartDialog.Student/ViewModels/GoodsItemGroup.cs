using Com.Ixnotec.SmartDialog.Student.Models;
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 一类商品(recharge/items: {type, name, items})
/// </summary>
[JsonObject]
public class GoodsItemGroup : List<GoodsItem>
{
    /// <summary>
    /// 1 可用时长, 2 固定期限
    /// </summary>
    [JsonProperty("type")]
    public int Type { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("items")]
    private List<GoodsItem> Items { set => AddRange(value ?? new()); }
}
