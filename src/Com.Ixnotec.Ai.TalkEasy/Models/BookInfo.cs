using Com.Ixnotec.Ai.TalkEasy.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;

namespace Com.Ixnotec.Ai.TalkEasy.Models;

/// <summary>
/// 书籍对象
/// </summary>
[DebuggerDisplay("Id={Id},Cate={CategoryId},Name={Title}")]
public partial class BookInfo: ObservableObject
{
    
    /// <summary>
    /// 书籍编号
    /// </summary>
    [PrimaryKey]
    public int Id { get; set; }
    /// <summary>
    /// 分类编号
    /// </summary>
    [JsonProperty("category_id")]
    public int CategoryId { get; set; }
    /// <summary>
    /// 书籍标题
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 书籍内容
    /// </summary>
    public string Content { get; set; }
    /// <summary>
    /// 书籍关键字
    /// </summary>
    public string Keywords { get; set; }
    /// <summary>
    /// 资源文件名
    /// </summary>
    [JsonProperty("res_name")]
    public string ResourceFileName { get; set; }
    /// <summary>
    /// 资源文件解压密码
    /// </summary>
    [JsonProperty("res_password")]
    public string ResourceFilePassword { get; set; }
    /// <summary>
    /// 资源文件版本
    /// </summary>
    [JsonProperty("res_ver")]
    public string ResourceVersion { get; set; }
    /// <summary>
    /// 资源配置文件
    /// </summary>
    [JsonProperty("res_config_file")]
    public string ResourceConfigFile { get; set; }
    /// <summary>
    /// 封面图
    /// </summary>
    [JsonProperty("cover_image_url")]
    public string CoverImageUrl { get; set; }= "book_default.jpg";
    /// <summary>
    /// 是否包含音频
    /// </summary>
    [JsonProperty("has_audio")]
    [JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool HasAudio { get; set; }
    /// <summary>
    /// 是否包含翻译
    /// </summary>
    [JsonProperty("has_translation")]
    [JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool HasTranslation { get; set; }
    /// <summary>
    /// 是否包含插画
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("has_illustration")]
    [property: JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool hasIllustration;
    /// <summary>
    /// 是否包含口语评测
    /// </summary>
    [JsonProperty("has_oraleval")]
    [JsonConverter(converterType: typeof(ServerBoolConvert))]
    public bool HasOralEval { get; set; }
    /// <summary>
    /// 是否收藏
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("favorite")]
    [property: JsonConverter(converterType:typeof(ServerBoolConvert))]
    private bool isCollect;
    /// <summary>
    /// 顺序号
    /// </summary>
    [JsonProperty("order_num")]
    public int OrderNum { get; set; }
    /// <summary>
    /// 阅读状态
    /// </summary>
    [ObservableProperty]
    [property: Ignore]
    [property: JsonIgnore]
    public bool completed;
    /// <summary>
    /// 等级
    /// </summary>
    [JsonProperty("level")]
    public int Level { get; set; }

    /// <summary>
    /// 是否选中
    /// </summary>
    [ObservableProperty]
    [property: Ignore]
    [property: JsonIgnore]
    private bool isSelected;

    /// <summary>
    /// List position for display only. JsonIgnore keeps it out of server JSON, but it has no Ignore
    /// attribute, so SQLite-net still stores it as a column. A row read back from the database
    /// keeps the index it was saved with until the list assigns a new one.
    /// </summary>
    [JsonIgnore]
    public int IndexNumber { get; set; }
    /// <summary>
    /// Download flag with no mapping attributes at all. SQLite-net stores it as a column.
    /// Newtonsoft also fills it from a JSON key matching "IsDownload", ignoring case, when the
    /// server sends one. A server payload without that key leaves it false. Code that saves a
    /// freshly parsed book over a stored row therefore resets its download state unless the stored
    /// value is copied across first. Unlike the other flags it does not raise change notifications,
    /// so bound views will not refresh when it changes.
    /// </summary>
    public bool IsDownload { get; set; }
}
