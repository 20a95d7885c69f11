/*
 * Json.NET model of a voice package that maps snake_case fields to properties.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class VoicePackageInfo
    {
        /// <summary>
        /// These constants are the values for Gender. Gender has no JsonProperty, so it binds by
        /// its own name.
        /// </summary>
        public const int MALE = 1;
        public const int FEMALE = 0;
        [JsonProperty("name_key")]
        public string Key { get; set; }
        [JsonProperty("id")]
        public int ID { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("voice_feature")]
        public string Description { get; set; }
        [JsonProperty("avatar_url")]
        public string HeaderIcon { get; set; }

        [JsonProperty("voice_sample")]
        public string VoiceUrl { get; set; }

        public int Gender { get; set; }
        public int Language { get; set; }

        public override string ToString()
        {
            // A null Description produces "Name ()", because concatenation treats null as empty.
            return Name + " (" + Description + ")";
        }
    }
}
