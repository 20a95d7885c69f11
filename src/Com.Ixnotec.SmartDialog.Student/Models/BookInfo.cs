/*
 * Book catalogue data read from server JSON. BookInfo is also a SQLite row keyed by Id, and its
 * server flags go through ServerBoolConvert. The private fields marked ObservableProperty become
 * change-notifying properties for the UI. Completed and IsSelected are skipped by both JSON and
 * SQLite, so they only hold in-memory state. BookPageInfo and Paragraph describe one page and its
 * subtitle lines, with XmlIgnore marking members that are not part of the XML form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using SQLite;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    [DebuggerDisplay("Id={Id},Cate={CategoryId},Name={Title}")]
    public partial class BookInfo : ObservableObject
    {
        /// <summary>
        /// Id comes from the server and doubles as the SQLite key, so two books with the same Id
        /// map to the same row.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "category_id")]
        public int CategoryId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Keywords { get; set; }
        /// <summary>
        /// The default only survives when the JSON omits the key; an explicit null in the JSON
        /// still replaces it, because Newtonsoft includes nulls by default.
        /// </summary>
        [JsonProperty(PropertyName = "cover_image_url")]
        public string CoverImageUrl { get; set; } = "book_default.jpg";
        [JsonProperty(PropertyName = "res_name")]
        public string ResourceFileName { get; set; }

        [JsonProperty(PropertyName = "res_password")]
        public string ResourceFilePassword { get; set; }

        [JsonProperty(PropertyName = "res_ver")]
        public string ResourceVersion { get; set; }

        /// <summary>
        /// 含有场景说明对话音频的书籍配置文件路径
        /// 场景说明会在跟读模式中整合放入到配置
        /// </summary>
        [JsonProperty(PropertyName = "res_config_file")]
        public string ResourceConfigFile { get; set; }
        /// <summary>
        /// 是否包含音频
        /// </summary>
        [JsonProperty(PropertyName = "has_audio"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool HasAudio { get; set; }

        /// <summary>
        /// 是否为支持翻译
        /// </summary>
        [JsonProperty(PropertyName = "has_translation"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool HasTranslation { get; set; }
        /// <summary>
        /// 是否支持口语评测
        /// </summary>
        [JsonProperty(PropertyName = "has_oraleval"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool HasOralEval { get; set; }

        /// <summary>
        /// 是否包含插图
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty(PropertyName = "has_illustration"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool hasIllustration;
        /// <summary>
        /// 默认顺排序值
        /// </summary>
        [JsonProperty(PropertyName = "order_num")]
        public int OrderNum { get; set; }

        /// <summary>
        /// 难度等级
        /// </summary>
        [JsonProperty(PropertyName = "level")]
        public int Level { get; set; }
        /// <summary>
        /// 是否收藏
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty(PropertyName = "favorite"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        bool isCollect;
        /// <summary>
        /// 是否已完成阅读
        /// </summary>
        [ObservableProperty]
        [property: JsonIgnore, Ignore]
        public bool completed;

        /// <summary>
        /// 当前顺序序号
        /// </summary>
        [JsonIgnore]
        public int IndexNumber { get; set; }
        /// <summary>
        /// 是否已经下载
        /// </summary>
        public bool IsDownload { get; set; }
        /// <summary>
        /// 连读模式时是否选中
        /// </summary>
        [ObservableProperty]
        [property: JsonIgnore, Ignore]
        bool isSelected;

    }

    /// <summary>
    /// One page of a book: its image plus the subtitle paragraphs shown on it, in the form used by
    /// XML serialization.
    /// </summary>
    public class BookPageInfo
    {
        /// <summary>
        /// 页面序号
        /// </summary>
        public int PageNo { get; set; }

        /// <summary>
        /// 图像页面数据(配置中的文件名, 读取后为本地完整路径)
        /// </summary>
        public string PageImage { get; set; }

        /// <summary>
        /// Excluded from XML, so only the PageImage path is stored; this image source has to be
        /// assigned in code after the page is loaded.
        /// </summary>
        [XmlIgnore]
        public ImageSource PageImageSource { get; set; }

        /// <summary>
        /// 当前页面包含的字幕信息
        /// </summary>
        public List<Paragraph> ParagraphsList { get; set; } = new List<Paragraph>();

    }

    public partial class Paragraph : ObservableObject, ISubtitle
    {
        /// <summary>
        /// Like Text and Translation, Id has no XmlIgnore, so it is part of the XML form;
        /// IsSelected is the only member kept out of it.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 英文字幕
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 中文
        /// </summary>
        public string Translation { get; set; }
        /// <summary>
        /// 是否选中
        /// 用于自动输入对话，提示当前条目
        /// </summary>
        [ObservableProperty]
        [property: XmlIgnore]
        bool isSelected;
        /// <summary>
        /// 书籍段落音频
        /// 当朗读包含全部段落时会动态填写该属性
        /// </summary>
        [ObservableProperty]
        string audioName;
    }
}
