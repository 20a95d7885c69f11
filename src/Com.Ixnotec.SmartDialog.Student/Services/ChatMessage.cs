/*
 * Defines a chat message whose role and content serialize as "role" and "content". Role defaults
 * to "user", and Clone copies both fields.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    #region DTO


    public class ChatMessage
    {
        public ChatMessage Clone()
        {
            return new ChatMessage { Role = Role, Content = Content };
        }

        [JsonProperty("role")]
        public string Role { get; set; } = "user";

        // Getters and setters
        [JsonProperty("content")]
        public string Content { get; set; }
    }

    #endregion
}
