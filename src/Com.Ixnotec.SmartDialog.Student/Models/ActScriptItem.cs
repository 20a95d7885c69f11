/*
 * Holds a book's role-play script as read from JSON: separate line lists for role A and role B,
 * plus the full two-sided dialogue text. It also carries a current position and a role-B flag,
 * neither of which JSON reads or writes.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 表演模式的角色脚本
    /// </summary>
    public class ActScriptItem
    {
        public int Id { get; set; }
        [JsonProperty(PropertyName = "book_id")]

        public string BookId { get; set; }
        [JsonProperty(PropertyName = "script_role_a")]

        public List<string> ScriptRoleA { get; set; }
        [JsonProperty(PropertyName = "script_role_b")]

        public List<string> ScriptRoleB { get; set; }

        /// <summary>
        /// AIS45005:对话包含双方对话，跟读模式时使用此数据进行对话脚本的展示
        /// </summary>
        [JsonProperty(PropertyName = "script_role_ab")]
        public string FullScriptContent { get; set; }

        /// <summary>
        /// Kept only on the client, so it starts at 0 and resets whenever the item is deserialized
        /// again.
        /// </summary>
        [JsonIgnore]
        public int CurrentIndex { get; set; }
        /// <summary>
        /// 当前输入内容是否为B角色
        /// </summary>
        [JsonIgnore]
        public bool IsRoleB { get; set; } = false;
    }
}
