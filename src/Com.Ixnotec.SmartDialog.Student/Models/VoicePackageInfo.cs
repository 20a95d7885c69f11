/*
 * Voice package entry read from JSON, with 1 and 0 named as the MALE and FEMALE constants.
 * ToString joins the name with the feature text.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using SQLite;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class VoicePackageInfo
  {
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

    /// <summary>
    /// For example, Name A and Description B give "A (B)", and a null Description gives "A ()".
    /// </summary>
    public override string ToString() => $"{Name} ({Description})";
  }
}
