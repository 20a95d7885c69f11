namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Checks for a newer version and may start downloading it.
    /// </summary>
    public interface IUpdateManager
    {
        /// <summary>
        /// 检查更新并尝试下载
        /// </summary>
        /// <param name="DownloadUrl">非强制升级的测试包下载地址</param>
        /// <returns></returns>
        Task CheckUpdate(string DownloadUrl);
    }
}
