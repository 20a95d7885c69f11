/*
 * Points count and exchange value, bound by their default property names.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class PointsInfo
  {
    public int Points { get; set; }

    public double Exchange { get; set; }
  }
}
