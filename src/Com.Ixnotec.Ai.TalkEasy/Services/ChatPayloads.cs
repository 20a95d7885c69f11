/*
 * Defines the Newtonsoft.Json shapes for chat traffic. One is a completion response whose
 * properties map to lowercase JSON keys. The other is a send-message request body that carries a
 * record id, a label, a count and two message lists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Com.Ixnotec.Ai.TalkEasy.Services
{
    public sealed class ChatCompletionResponse
    {
        // Getters and setters
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("object")]
        public string Object { get; set; }

        [JsonProperty("created")]
        public long Created { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("usage")]
        public Usage Usage { get; set; }

        [JsonProperty("choices")]
        public List<Choice> Choices { get; set; }

        [JsonProperty("error")]
        public Error Error { get; set; }
    }

    #region sendmessage 
    /// <summary>
    /// sendmessage 的接口, 用于对话(prompt方式)
    /// </summary>
    public class SendMessageData
    {
        /// <summary>
        /// This value is serialized under the key type_record_id, which does not match the property
        /// name.
        /// </summary>
        [JsonProperty("type_record_id")]
        public long ServerId { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("mutable_content_count")]
        public int MutableContentCount { get; set; }

        /// <summary>
        /// Both lists start empty, so a newly built request serializes them as empty arrays rather
        /// than null unless they are reassigned.
        /// </summary>
        [JsonProperty("messages")]
        public IList<ChatMessage> Messages { get; set; } = new List<ChatMessage>();

        [JsonProperty("mutable_messages")]
        public IList<ChatMessage> MutableMessages { get; set; } = new List<ChatMessage>();
    }

    #endregion
}
