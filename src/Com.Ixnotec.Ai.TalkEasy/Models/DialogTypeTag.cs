using Newtonsoft.Json;

using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.Ai.TalkEasy.Models;

/// <summary>
///  对话类型标签
/// </summary>
public partial class DialogTypeTag : ObservableObject
{

    /// <summary>
    /// 标签ID
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 用途类型
    /// </summary>
    [JsonProperty("usage_type")]
    public TagUsageType UsageType { get; set; }
    /// <summary>
    /// 标签显示文本
    /// </summary>
    [JsonProperty("label")]
    public string Label { get; set; } = string.Empty;

    /// <summary>
    /// Selection flag for list binding. Changes go through the generated IsSelected property so the
    /// selected tag redraws.
    /// </summary>
    [ObservableProperty, JsonIgnore] private bool isSelected;

    /// <inheritdoc />
    public override string ToString()
    {
        // Controls without a template show this text. It is empty by default, but null if Label
        // was set to null.
        return Label;
    }
}
