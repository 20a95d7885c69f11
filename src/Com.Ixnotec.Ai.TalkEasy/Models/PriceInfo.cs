/*
 * Price data read from JSON; when dis_ratio is absent, DisRatio keeps its default of 1.0.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class PriceInfo
    {
        public int Id { get; set; }
        [JsonProperty("ori_price")]
        public double OriPrice { get; set; }
        [JsonProperty("dis_price")]
        public double DisPrice { get; set; }
        [JsonProperty("dis_ratio")]
        public double DisRatio { get; set; } = 1.0;
    }
}
