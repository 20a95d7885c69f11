/*
 * Stores one row of the AI dialog for a user and book in a SQLite table. The generated observable
 * properties let a bound list update when voice, text, translation or playback state change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// AI对话历史记录(每个用户、每本书)
    /// </summary>
    public partial class AIChatHistoryItem : ObservableObject
    {
        /// <summary>
        /// Ids increase with each insert, and the view model pages older history by the id of the
        /// first loaded item.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public int UserId { get; set; }

        /// <summary>
        /// The view model fills UserId, BookId and SendTime just before insertion.
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 用户、AI或标签
        /// </summary>
        public DialogItemType ItemType { get; set; }

        /// <summary>
        /// Local time, set when the item is added.
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 语音文件
        /// </summary>
        [ObservableProperty] private string voiceFile;

        [ObservableProperty] private string textContent;

        /// <summary>
        /// 译文
        /// </summary>
        [ObservableProperty] private string translateContent;

        /// <summary>
        /// 标签项的图片
        /// </summary>
        public string ItemTitleImage { get; set; }

        /// <summary>
        /// Playback and visibility state are ignored by SQLite, so every load starts with the
        /// defaults (false and true).
        /// </summary>
        [ObservableProperty]
        [property: Ignore] private bool isPlayingVoice;

        [ObservableProperty]
        [property: Ignore] private bool isTextContentVisible = true;

        /// <summary>
        /// 不计入发送给AI的对话历史(如开场白)
        /// </summary>
        [ObservableProperty] private bool notInChatHistory;
    }
}
