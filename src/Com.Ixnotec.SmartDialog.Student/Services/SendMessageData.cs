/*
 * Carries the data for sending chat messages as JSON: a record id, a label, a count and two
 * message lists, fixed and mutable, under the snake_case names given by JsonProperty. Both lists
 * start empty, so they serialize as [] when never set.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class SendMessageData
{
    /// <summary>
    /// 生成GPT对话时返回的source_id 会话记录保存时需要一起保存
    /// </summary>
    [JsonProperty("type_record_id")]
    public long ServerId { get; set; }

    [JsonProperty("label")]
    public string Label { get; set; }

    [JsonProperty("mutable_content_count")]
    public int MutableContentCount { get; set; }

    [JsonProperty("messages")] public IList<ChatMessage> Messages { get; set; } = new List<ChatMessage>();

    [JsonProperty("mutable_messages")] public IList<ChatMessage> MutableMessages { get; set; } = new List<ChatMessage>();
}
