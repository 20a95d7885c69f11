/*
 * Carries a granted flag, read through ServerBoolConvert, together with the user's rights object
 * from the same JSON response.
 */
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Newtonsoft.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class GrantedInfo
    {
        [JsonProperty(PropertyName = "granted")]
        [JsonConverter(typeof(ServerBoolConvert))]
        public bool Granted { get; set; }
        [JsonProperty(PropertyName = "user_right")]
        public UserRightInfo UserRight { get; set; }

    }
}
