/*
 * One form entry: a key, a value, and a flag marking file entries.
 */
namespace Com.Ixnotec.SmartDialog.Student.Models
{
    public class HttpFormItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsFile { get; set; }
    }
}
