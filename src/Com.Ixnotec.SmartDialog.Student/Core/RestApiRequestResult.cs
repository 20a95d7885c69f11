/*
 * Generic envelope that Json.NET fills from a response's code, message and data fields. Success is
 * derived from the code and never serialized.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
  public class RestApiRequestResult<T>
  {
    [JsonProperty(PropertyName = "code")]
    public RequestResultCode Code { get; set; }

    [JsonProperty(PropertyName = "message")]
    public string Message { get; set; }

    [JsonProperty(PropertyName = "data")]
    public T Data { get; set; }

    /// <summary>
    /// True only when Code lies in the inclusive range from OK to NoContent, compared by the enum's
    /// underlying values.
    /// </summary>
    [JsonIgnore]
    public bool Success => Code >= RequestResultCode.OK && Code <= RequestResultCode.NoContent;
  }
}
