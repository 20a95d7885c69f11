namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 资源状态 0未下载 1有更新 2已下载
    /// </summary>
    public enum DownState
    {
        /// <summary>
        /// The values 0, 1 and 2 match the summary, so keep them fixed.
        /// </summary>
        NeedDownload = 0,
        NeedUpdate = 1,
        CanOpen = 2
    }
}
