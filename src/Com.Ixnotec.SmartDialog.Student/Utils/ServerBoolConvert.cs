/*
 * Lets Newtonsoft read bool and bool? values from several server encodings, and writes them back
 * as 1 or 0.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Utils
{
    /// <summary>
    /// 服务器的布尔值可能是 true/false、0/1 或 "0"/"1"
    /// </summary>
    public class ServerBoolConvert : JsonConverter
    {
        /// <summary>
        /// Only bool and nullable bool use this converter.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(bool) || objectType == typeof(bool?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Integers arrive as long and decimals as double, so any nonzero number is true.
            // Strings are true only for "1" or "true" in any case. A JSON null becomes null for
            // bool? but false for bool.
            return reader.Value switch
            {
                null => objectType == typeof(bool?) ? null : false,
                bool b => b,
                long l => l != 0,
                double d => d != 0,
                string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
                _ => false
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes numbers rather than JSON booleans, and anything not true, null included,
            // becomes 0.
            writer.WriteValue(value is true ? 1 : 0);
        }
    }
}
