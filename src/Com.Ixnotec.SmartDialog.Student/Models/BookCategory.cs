/*
 * Describes a book category that UI bindings can watch. Changes to its label or selection raise
 * change notifications. JSON fills it, with granted and is_public read through ServerBoolConvert,
 * while selection is left out of JSON.
 */
using Com.Ixnotec.SmartDialog.Student.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Com.Ixnotec.SmartDialog.Student.Models;

/// <summary>
/// 书籍类型
/// </summary>
public partial class BookCategory : ObservableObject
{
    /// <summary>
    /// 类型编号
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The toolkit generates a public Label property from this field, and the property-targeted
    /// attribute maps JSON "label" onto that property.
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("label")]
    private string label;
    /// <summary>
    /// 书籍顺序号
    /// </summary>
    public int OrderNum { get; set; }
    /// <summary>
    /// 是否选中
    /// </summary>
    [ObservableProperty]
    [property: JsonIgnore]
    private bool isSelected;
    /// <summary>
    /// 是否已授权
    /// </summary>
    [JsonProperty("granted")]
    [JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool Granted { get; set; }
    /// <summary>
    /// 是否公有
    /// </summary>
    [JsonProperty("is_public")]
    [JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool IsPublic { get; set; }
}
