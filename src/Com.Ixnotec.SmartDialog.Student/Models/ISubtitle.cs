namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// AudioName is compared to decide which item gets highlighted.
    /// </summary>
    public interface ISubtitle
    {
        /// <summary>
        /// 是否选中 - 用于现实一个Item颜色高亮，表示当前正在播放哪一句
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        ///  用于比较以及Item高亮
        /// </summary>
        public string AudioName { get; set; }

    }
}
