using Newtonsoft.Json;
using System.Collections.Generic;

namespace Com.Ixnotec.Ai.TalkEasy.Models;

/// <summary>
/// 剧本配置
/// </summary>
public class ActScriptItem
{
    /// <summary>
    /// 剧本 Id
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 书籍 Id
    /// </summary>
    [JsonProperty("book_id")]
    public string BookId { get; set; }
    /// <summary>
    /// 角色A剧本
    /// </summary>
    [JsonProperty("script_role_a")]
    public List<string> ScriptRoleA { get; set; }
    /// <summary>
    /// 角色B剧本
    /// </summary>
    [JsonProperty("script_role_b")]
    public List<string> ScriptRoleB { get; set; }
    /// <summary>
    /// 角色AB混合剧本
    /// </summary>
    [JsonProperty("script_role_ab")]
    public string FullScriptContent { get; set; }
    /// <summary>
    /// 当前音频索引
    /// </summary>
    [JsonIgnore]
    public int CurrentIndex { get; set; }
    /// <summary>
    /// 是否属角色B对话
    /// </summary>
    [JsonIgnore]
    public bool IsRoleB { get; set; }


}
