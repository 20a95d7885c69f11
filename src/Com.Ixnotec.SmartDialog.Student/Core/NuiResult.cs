/*
 * Holds a nullable error code and a raw result string, with no JSON name mapping.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
  public class NuiResult
  {
    public int? ErrorCode { get; set; }

    public string ResultData { get; set; }
  }
}
