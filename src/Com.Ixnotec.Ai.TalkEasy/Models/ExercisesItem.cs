/*
 * Holds one exercise as read from and written to JSON with Newtonsoft, mapping snake_case keys
 * onto properties and sending Options through the nested converter. The server sends options as a
 * string whose text is itself a JSON array of strings. The converter decodes that inner array into
 * OptionItem objects numbered from 1, and on writing folds them back into such a string.
 * Properties without JsonProperty bind by their own names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class ExercisesItem
    {
        #region 页面显示属性
        public int Id { get; set; }
        [JsonProperty("book_id")]
        public string BookId { get; set; }
        [JsonProperty("interaction_type_id")]
        public int ExerType { get; set; }
        public double Points { get; set; }
        public string Question { get; set; }
        [JsonConverter(typeof(ExerciseOptionConvert))]
        public List<OptionItem> Options { get; set; }
        public string Answer { get; set; }
        [JsonProperty("question_type")]
        public QuestionType QuestionType { get; set; }
        [JsonProperty("order_num")]
        public int OrderNum { get; set; }
        public bool IsCorrect { get; set; }
        #endregion
        #region 数据转换类
        /// <summary>
        /// Handles only string and null tokens, and any other token ends in the final throw.
        /// Example: the string value ["cat","dog"] becomes two items, Id 1 with cat and Id 2 with
        /// dog.
        /// </summary>
        public class ExerciseOptionConvert : JsonConverter
        {
            public ExerciseOptionConvert() { }

            public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                if (IsNullableType(objectType))
                {
                    Nullable.GetUnderlyingType(objectType);
                }

                // List<OptionItem> is a reference type, so IsNullableType passes and a JSON null
                // gives a null Options list rather than an exception.
                if (reader.TokenType == JsonToken.Null)
                {
                    if (!IsNullableType(objectType))
                    {
                        throw new Exception(string.Format("不能转换null value to {0}.", objectType));
                    }

                    return null;
                }
                try
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        string[] source = JsonConvert.DeserializeObject<string[]>(reader.Value.ToString());
                        List<OptionItem> result = new List<OptionItem>();
                        for (int i = 0; i < source.Length; i++)
                        {
                            result.Add(new OptionItem()
                            {
                                Id = i + 1,
                                Value = source[i]
                            });
                        }
                        return result;
                    }
                }
                catch
                {
                    // Any failure while decoding the inner array, such as text that is not an
                    // array of strings, is replaced by this exception naming the raw value and the
                    // target type.
                    throw new Exception(string.Format("Error converting value {0} to type '{1}'", reader.Value, objectType));
                }



                throw new Exception(string.Format("Unexpected token {0} when parsing enum", reader.TokenType));
            }

            public override bool CanConvert(Type objectType)
            {
                return true;
            }

            public bool IsNullableType(Type t)
            {
#pragma warning disable IDE0270 // 使用 null 检查
                if (t == null)
#pragma warning restore IDE0270 // 使用 null 检查
                {
                    throw new ArgumentNullException("t");
                }
                // True for reference types and for Nullable<T>, and false only for plain value
                // types such as int.
                return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                if (value is not List<OptionItem> convert)
                {
                    writer.WriteNull();
                    return;
                }

                // Only the Value texts are written, so Ids are lost and are rebuilt by position on
                // the next read.
                writer.WriteValue(JsonConvert.SerializeObject(convert.Select(x => x.Value)));
            }
        }
        #endregion

    }
}
