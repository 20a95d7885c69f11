/*
 * Plain holder for one form entry: a key, its value and an IsFile flag.
 */
using System.Net.Http;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class HttpFormItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsFile { get; set; }
    }
}
