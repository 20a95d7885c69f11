/*
 * Renewal period with a state plus start and end times. The end_time key fills FinishTime.
 */
using System;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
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
