using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Services;
/// <summary>
/// Keys missing from the JSON leave their properties at defaults: null for objects and lists, 0 for
/// Created, so check Error and Choices before use.
/// </summary>
public sealed class ChatCompletionResponse
{
    /// <summary>
    /// 唯一标识符，虽然当前Demo阶段用不到
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>
    /// 固定值 值：chat.completion
    /// </summary>
    [JsonProperty("object")]
    public string Object { get; set; }

    /// <summary>
    /// 响应时间
    /// </summary>
    [JsonProperty("created")]
    public long Created { get; set; }

    /// <summary>
    /// 模型名称
    /// </summary>
    [JsonProperty("model")]
    public string Model { get; set; }

    /// <summary>
    /// 消耗Token数
    /// </summary>
    [JsonProperty("usage")]
    public Usage Usage { get; set; }

    /// <summary>
    /// 回复结果列表
    /// </summary>
    [JsonProperty("choices")]
    public List<Choice> Choices { get; set; }

    /// <summary>
    /// 网络异常错误
    /// </summary>
    [JsonProperty("error")]
    public Error Error { get; set; }
}
