/*
 * Defines JSON shapes for parts of a chat completion reply. A choice holds a message, the finish
 * reason and its position; usage counts tokens; and error carries the server's error details.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public sealed class Choice
    {
        // Getters and setters
        [JsonProperty("message")]
        public ChatMessage Message { get; set; }

        [JsonProperty("finish_reason")]
        public string FinishReason { get; set; }

        /// <summary>
        /// Position of the choice in the reply. The view model reads only the first choice.
        /// </summary>
        [JsonProperty("index")]
        public long Index { get; set; }
    }



    public class Usage
    {
        // Getters and setters
        [JsonProperty("prompt_tokens")]
        public long PromptTokens { get; set; }

        [JsonProperty("completion_tokens")]
        public long CompletionTokens { get; set; }

        /// <summary>
        /// Token counts use long and are read as reported by the server.
        /// </summary>
        [JsonProperty("total_tokens")]
        public long TotalTokens { get; set; }
    }

    public class Error
    {
        // Getters and setters
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Typed as object, so any JSON value is accepted.
        /// </summary>
        [JsonProperty("param")]
        public object Param { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }

}
