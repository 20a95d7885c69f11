/*
 * Starts, cancels and queries file downloads, each identified by its URL. Start, progress and
 * completion are reported through optional callbacks.
 */
using Downloader;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IFileDownloadService
    {
        /// <summary>
        /// 启动文件下载
        /// </summary>
        Task StartDownloadFileAsync(string url, string savePath, string? saveFileName = null, Action<string>? downloadStartedCallback = null, Action<string, double>? downloadProgressCallback = null, Action<string, string?>? downloadCompletedCallback = null);

        /// <summary>
        /// 取消下载
        /// </summary>
        void StopDownload(string url);

        /// <summary>
        /// 是否正在下载
        /// </summary>
        bool IsDownloading(string url);
    }
}
