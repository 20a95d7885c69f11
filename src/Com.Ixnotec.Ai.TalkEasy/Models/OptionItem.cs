namespace Com.Ixnotec.Ai.TalkEasy.Models;

/// <summary>
/// 选项项
/// </summary>
public class OptionItem
{
    /// <summary>
    /// 编号
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; } = "";
    /// <summary>
    /// 是否选中
    /// </summary>
    public bool IsSelected;
}
