/*
 * Holds a points count and an exchange value, bound from JSON by name.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class PointsInfo
    {
        public int Points { get; set; }
        public double Exchange { get; set; }
    }
}
