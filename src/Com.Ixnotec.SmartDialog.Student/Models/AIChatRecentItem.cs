using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;
using SQLite;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// AI对话最近列表项
    /// </summary>
    public partial class AIChatRecentItem : ObservableObject
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 书籍Id
        /// </summary>
        public int BookId { get; set; }
        /// <summary>
        /// 对话标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 书籍类型Id
        /// </summary>
        public int CategoryId { get; set; }
        /// <summary>
        /// 书籍封面
        /// </summary>
        public string CoverImage { get; set; }
        /// <summary>
        /// 难度级别
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 最近一次聊天时间
        /// </summary>
        [ObservableProperty]
        private DateTime lastTime;
        /// <summary>
        /// 消息是否置顶
        /// </summary>
        [ObservableProperty]
        private bool isTop;
        /// <summary>
        /// 消息是否选中
        /// </summary>
        [ObservableProperty]
        [property: Ignore]
        private bool isSelected;
    }
}
