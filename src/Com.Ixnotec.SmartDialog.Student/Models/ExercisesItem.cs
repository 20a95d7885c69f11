/*
 * An exercise question read from JSON. Its options arrive as one string that itself holds a JSON
 * array, and ExerciseOptionConvert expands that string into OptionItem objects numbered from 1.
 * When writing, the converter packs the option values back into a single string. IsCorrect records
 * the outcome of the user's answer on the client.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// One answer choice; Id is its 1-based position in the option list.
    /// </summary>
    public class OptionItem
    {
        public int Id { get; set; }
        public string Value { get; set; } = "";

        /// <summary>
        /// A plain field, so changing it raises no change notification.
        /// </summary>
        public bool IsSelected = false;

    }
    public class ExercisesItem
    {
        public int Id { get; set; }
        [JsonProperty(PropertyName = "book_id")]

        public string BookId { get; set; }

        /// <summary>
        /// AIS47064:联系练习类型修改成json字段interaction_type_id
        /// </summary>
        [JsonProperty(PropertyName = "interaction_type_id")]
        public int ExerType { get; set; }
        public double Points { get; set; }
        public string Question { get; set; }
        [JsonProperty(PropertyName = "question_type")]
        public QuestionType QuestionType { get; set; }
        /// <summary>
        /// The converter is attached only here, so only this property goes through it.
        /// </summary>
        [JsonConverter(typeof(ExerciseOptionConvert))]
        public List<OptionItem> Options { get; set; }
        public string Answer { get; set; }

        /// <summary>
        /// 排序编号
        /// </summary>
        [JsonProperty(PropertyName = "order_num")]
        public int OrderNum { get; set; }

        #region 用户提交的答案
        /// <summary>
        /// 选择题是否选择正确
        /// </summary>
        public bool IsCorrect { get; set; }
        #endregion



        /// <summary>
        /// Converts between a JSON string that holds a string array and a list of OptionItem
        /// objects.
        /// </summary>
        public class ExerciseOptionConvert : JsonConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                Type valType = Nullable.GetUnderlyingType(objectType) ?? objectType;
                // A JSON null yields null for reference types such as List<OptionItem>. A null
                // aimed at a non-nullable value type throws instead.
                if (reader.TokenType == JsonToken.Null)
                {
                    if (!IsNullableType(objectType))
                    {
                        throw new Exception(String.Format("不能转换null value to {0}.", objectType));
                    }
                    return null;
                }

                try
                {
                    // The token's text is parsed a second time as a string array. For example, the
                    // value "[\"cat\",\"dog\"]" becomes two items: Id 1 "cat" and Id 2 "dog".
                    if (reader.TokenType == JsonToken.String)
                    {
                        string[] OptionList = JsonConvert.DeserializeObject<string[]>(reader.Value.ToString());
                        List<OptionItem> list = new List<OptionItem>();
                        for (int i = 0; i < OptionList.Length; i++)
                        {
                            list.Add(new OptionItem() { Id = i + 1, Value = OptionList[i] });
                        }
                        return list;
                    }
                }
                catch (Exception ex)
                {
                    // If the inner parse fails, the raised message carries the raw value and the
                    // target type.
                    throw new Exception(String.Format("Error converting value {0} to type '{1}'", reader.Value, objectType));
                }

                // Any token other than null or string ends here. That includes a bare JSON array
                // that is not wrapped in a string.
                throw new Exception(String.Format("Unexpected token {0} when parsing enum", reader.TokenType));
            }

            /// <summary>
            /// Accepts every type, so the converter relies on being attached to the property
            /// through the attribute.
            /// </summary>
            public override bool CanConvert(Type objectType)
            {
                return true;
            }

            public bool IsNullableType(Type t)
            {
                if (t == null)
                {
                    throw new ArgumentNullException(nameof(t));
                }

                // True for reference types and for Nullable<T>; false for plain value types such
                // as int.
                return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                List<OptionItem> options = value as List<OptionItem>;
                if (options == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    // Only the Value texts are written, as one JSON-encoded string. Id and
                    // IsSelected are dropped, so reading the result back renumbers the options
                    // from 1.
                    writer.WriteValue(JsonConvert.SerializeObject(options.Select(x => x.Value)));
                }
            }
        }
    }
}
