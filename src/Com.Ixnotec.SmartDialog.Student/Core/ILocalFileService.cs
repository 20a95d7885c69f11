namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Path helpers with separate roots for cache files and data files. Each root can be nested
    /// under the given subFolders.
    /// </summary>
    public interface ILocalFileService
    {
        /// <summary>
        /// 获取本地下载路径 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subFolders"></param>
        /// <returns></returns>
        string GetCacheFilePath(string fileName, params string[] subFolders);

        /// <summary>
        /// 获取本地数据保存文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subFolders"></param>
        /// <returns></returns>
        string GetDataFilePath(string fileName, params string[] subFolders);

        bool DeleteFiles(string[] files);

        string GetReadingBookResourcePath(string? filename = null);

        void DeleteReadingBookResourceFolder();
    }
}
