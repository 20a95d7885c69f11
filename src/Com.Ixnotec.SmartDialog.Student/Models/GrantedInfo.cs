using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{

    public class GrantedInfo
    {
        /// <summary>
        /// 最终授权信息
        /// true-当且仅当授权且在正常期限时；否则false
        /// only when, the device of the user authorized and under the normal term time
        /// otherwise it is false.
        /// </summary>
        [JsonProperty(PropertyName = "granted"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool Granted { get; set; }

        /// <summary>
        /// Granted is the final verdict; UserRight carries the details behind it.
        /// </summary>
        [JsonProperty(PropertyName = "user_right")]
        public UserRightInfo UserRight { get; set; }

    }
}
