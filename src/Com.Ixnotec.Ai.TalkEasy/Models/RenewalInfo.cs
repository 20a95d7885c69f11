/*
 * A renewal status code with its start and end times, read from the start_time and end_time keys.
 */
using Newtonsoft.Json;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using System;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class RenewalInfo
    {
        public int State { get; set; }
        [JsonProperty("end_time")]
        public DateTime FinishTime { get; set; }
        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }
    }
}
