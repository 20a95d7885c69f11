/*
 * A plain holder pairing two strings, Data and Order, with no behavior.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class PayInfo
    {
        public string Data { get; set; }
        public string Order { get; set; }
    }
}
